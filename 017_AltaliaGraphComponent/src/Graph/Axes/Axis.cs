/*
 * Maps an axis's world values to screen pixels with a linear transform (pixel = value * zoom +
 * offset) and builds the tick marks, labels and unit-prefixed text drawn along it. The axis holds
 * the graphs attached to it, and derives its name, units, text, image, colour and value range from
 * them when none is set explicitly. Every view change (SetView, ZoomView, ScrollView, Resize) goes
 * through the guarded Zoom and Offs setters, which refresh MinValue/MaxValue and set _modified.
 * UpdateScale rebuilds the tick list only when _modified is set, so it must run after a view
 * change and before ticks are read or searched. GetSize, SerializeProperties and
 * DeserializeProperties must all list the same fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing;
using Altalia.Serialization;
using Altalia.Signals;
using Altalia.Common;
using Altalia.Globalization;
using Altalia.Themes;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.Axes.Trackers;
using Altalia.GraphComponent.ValueTypes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;

namespace Altalia.GraphComponent.Graph.Axes
{
	#region Axis


	//! Axis provides calculations of geometric transformations
	//! from axis world coordinates to screen pixel coordinates.
	public class Axis : IAxis, IDisposable, ISerializer, IComparable<Axis>
	{
		/// <summary>
		/// Free slot for caller data; the axis never reads it.
		/// </summary>
		public object Tag;

		#region implementation

		#region Fields

        /// <summary>
        /// Written first by SerializeProperties; DeserializeProperties reads the remaining fields
        /// only when the stored value is at least 1.
        /// </summary>
        private const int Version = 1;

		private string _name = null;
		private string _units = null;
		private string _text = null;
		private bool _vertical;
		/// <summary>
		/// The defaults span the whole prefix table, Tera to Pico. FormatValue takes the smaller
		/// and larger of the two limits, so their order does not matter.
		/// </summary>
		private Mult _limitUnitsMin = Mult.Tera;
		private Mult _limitUnitsMax = Mult.Pico;
		public string Label;
		public int LabelRow;

		private Image _image;

		/// <summary>
		/// The collection that holds this axis. SortKey and RemoveGraph use it to reposition or
		/// remove the axis.
		/// </summary>
		internal AxisCollection Owner;
		private int _index = 0;
		private int _indexVisible = 0;
		/// <summary>
		/// Kept in step with _graphs by AddGraph, RemoveGraph, the copy constructor and Dispose;
		/// Visible is derived from it.
		/// </summary>
		private int _visibleGraphsCount = 0;
		private string _sortKey;

		private bool _disposed = false;

        #endregion

        #region Constructors

		/// <summary>
		/// _InitializeLocalizations must run before _UpdateResources, which reads the static prefix
		/// sentences. _ResetView sets an initial -10..10 view over the default 1-pixel length.
		/// Horizontal axes start with the scale header enabled and visible; vertical axes start
		/// with it off.
		/// </summary>
		public Axis(bool vertical)
		{
			_InitializeLocalizations();
			_vertical = vertical;
			_tracker = new AxisTracker(this);
			_ResetView();
			this.ScaleHeaderEnabled = !vertical;
			this.ScaleHeaderVisible = !vertical;

			// On cultureChanged:
			LocalizationMan.OnCultureChanged += _UpdateResources;
			_UpdateResources();
		}

		public Axis(bool vertical, Mult limitUnitsMin, Mult limitUnitsMax)
			: this(vertical)
		{
			_limitUnitsMin = limitUnitsMin;
			_limitUnitsMax = limitUnitsMax;
		}

		/// <summary>
		/// Copies view, scale, precision and header settings, clones the image, the tracker and the
		/// measurement tools onto the new axis, and optionally copies the graphs. It does not call
		/// _InitializeLocalizations, which relies on the template's construction having already
		/// filled the static prefixes.
		/// </summary>
		protected Axis(Axis template, bool cloneGraphs)
		{
			_name = template._name;
			_units = template._units;
			_vertical = template._vertical;
			_minValue = template._minValue;
			_maxValue = template._maxValue;
			_scaleOffs = template._scaleOffs;
			_bound = template._bound;
			_length = template._length;
			_offs = template._offs;
			_zoom = template._zoom;
			_minZoom = template._minZoom;
			_maxZoom = template._maxZoom;
			_limitUnitsMin = template._limitUnitsMin;
			_limitUnitsMax = template._limitUnitsMax;
			_tracker = template._tracker.Clone(this);
			_precision = template._precision;
			ShowZeroArrow = template.ShowZeroArrow;
			ShowZeroLevel = template.ShowZeroLevel;
			ScaleHeaderEnabled = template.ScaleHeaderEnabled;
			ScaleHeaderVisible = template.ScaleHeaderVisible;
			_headerMax = template._headerMax;
			_headerMin = template._headerMin;
			_scaleTickSize = template._scaleTickSize;
			_scaleSubTickSize = template._scaleSubTickSize;
			if (template._image != null)
				_image = (Image)template._image.Clone();
			//
			Label = template.Label;
			LabelRow = template.LabelRow;
			foreach (AxisMeasureTool tool in template._measTools)
			{
				_measTools.Add((AxisMeasureTool)tool.Clone(this));
			}
			// Counted again from the copied graphs rather than taken from the template, because
			// cloneGraphs may be false and then the new axis has no graphs.
			_visibleGraphsCount = 0;
			if (cloneGraphs)
			{
				foreach (GraphWrapper graph in template._graphs)
				{
					if (graph.Visible)
						_visibleGraphsCount++;
					_graphs.Add(new GraphWrapper(graph, this));
				}
			}

			// On cultureChanged:
			LocalizationMan.OnCultureChanged += _UpdateResources;
			_UpdateResources();
		}

		/// <summary>
		/// Returns a new axis that carries the same view and scale settings; see the copy
		/// constructor for what cloneGraphs changes.
		/// </summary>
		public virtual object Clone(bool cloneGraphs)
		{
			return new Axis(this, cloneGraphs);
		}
        #endregion

        #region Dispose

		/// <summary>
		/// A second call does nothing. Measurement tools are removed from the end backwards with
		/// disposing set, so they are not collapsed first.
		/// </summary>
		public virtual void Dispose()
		{
			if (_disposed) return;
			_disposed = true;

			_scaleTicks.Clear();
			int i = _measTools.Count;
			while (i-- > 0) RemoveMeasTool(_measTools[i], true);

			// From cultureChanged:
			LocalizationMan.OnCultureChanged -= _UpdateResources;

			if (_image != null) _image.Dispose();
			_image = null;

			// The graph list is swapped for an empty one before its graphs are disposed, so the
			// loop walks a detached list that later changes to _graphs cannot disturb.
			List<GraphWrapper> arr = _graphs;
			_graphs = new List<GraphWrapper>();
			foreach (GraphWrapper graph in arr)
			{
				graph.Dispose();
			}
			this._visibleGraphsCount = 0;
		}

		public bool Disposed
		{
			get { return _disposed; }
		}
		#endregion

        #region Object interface

		/// <summary>
		/// Orders axes by an ordinal comparison of sort keys; SortKey follows the first graph's
		/// key, as set in AddGraph and RemoveGraph.
		/// </summary>
		public int CompareTo(Axis axis)
		{
			return string.CompareOrdinal(_sortKey, axis.SortKey);
		}
		#endregion

        #region ViewState

		//! GetViewState creates snapshot of current state.
		//! The state contains info about min and max values.
		//! Also here can be added extra info about view state
		//! in future.
		public AxisViewState ViewState
		{
			get
			{
				return new AxisViewState(this);
			}
			// Applies the snapshot only if it was taken from this axis and is valid. Its min and
			// max are stretched across the pixel span between the two bounds.
			set
			{
				// verify if axisViewState belongs to should restore its data on this axis:
				if (value.Axis == this && value.Valid)
				{
					SetView(value.MinValue, value.MaxValue, _bound, _length - _bound);
				}
			}
		}
		#endregion
        #endregion

        #region Names

		/// <summary>
		/// Without an explicit name, an axis with exactly one graph shows that graph's name; with
		/// none or several it shows an empty string.
		/// </summary>
		public string Name
		{
			get
			{
				string name = _name;
				if (name == null)
				{
					if (_graphs.Count != 1)
						return string.Empty;
					name = _graphs[0].Name;
				}
				return name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual string Units
		{
			get
			{
				if (_units != null)
					return _units;
				if (_graphs.Count == 1)
					return _graphs[0].Units;
				return string.Empty;
			}
			set
			{
				_units = value;
			}
		}

		/// <summary>
		/// An explicit text wins. A single graph supplies its ToString. Otherwise name and units
		/// are joined, e.g. "Voltage" and "V" give "Voltage, V", and an empty side is dropped.
		/// </summary>
		public string Text
		{
			get
			{
				if (_text != null)
					return _text;
				if (_graphs.Count == 1)
					return _graphs[0].Graph.ToString();
				string name = Name;
				string units = Units;
				if (string.IsNullOrEmpty(name))
					return units ?? string.Empty;
				if (string.IsNullOrEmpty(units))
					return name ?? string.Empty;
				return name + ", " + units;
			}
			set
			{
				_text = value;
			}
		}

		public bool Vertical
		{
			get
			{
				return _vertical;
			}
		}
		#endregion

        #region Units

		/// <summary>
		/// The order runs from the largest multiplier to the smallest; the values index _prefix,
		/// _weight and aj. Count only marks the table size.
		/// </summary>
		public enum Mult
		{
			Tera = 0,
			Giga = 1,
			Mega = 2,
			Kilo = 3,
			Unit = 4,
			Milli = 5,
			Micro = 6,
			Nano = 7,
			Pico = 8,
			Count = 9,
		}

		public Mult LimitUnitsMin
		{
			get
			{
				return _limitUnitsMin;
			}
			set
			{
				// Count is not a real prefix, and using it as an index would run past the tables.
				if (value == Mult.Count)
					throw new ArgumentOutOfRangeException();
				_limitUnitsMin = value;
			}
		}
		public Mult LimitUnitsMax
		{
			get
			{
				return _limitUnitsMax;
			}
			set
			{
				if (value == Mult.Count)
					throw new ArgumentOutOfRangeException();
				_limitUnitsMax = value;
			}
		}
		#endregion

        #region Ownership

		/// <summary>
		/// Inserts the graph in sort-key order by binary search. When equal keys already exist, the
		/// new graph goes after them, so graphs with the same key keep the order they were added
		/// in. The axis then takes the first graph's key, which can move it within its owner.
		/// </summary>
		internal void AddGraph(GraphWrapper graph)
		{
			int pos = _graphs.BinarySearch(graph);
			if (pos < 0)
				pos = ~pos;
			else
				while (pos < _graphs.Count && string.CompareOrdinal(_graphs[pos].SortKey, graph.SortKey) == 0)
					pos++;
			_graphs.Insert(pos, graph);
			if (graph.Visible)
				VisibleGraphsCount++;
			string newSortKey = _graphs[0].SortKey;
			if (string.CompareOrdinal(newSortKey, _sortKey) != 0)
				this.SortKey = newSortKey;
		}
		/// <summary>
		/// Matches by reference, not by comparison, so a different graph with the same sort key is
		/// never removed. Removing the last graph takes the axis out of its owning collection and
		/// disposes it.
		/// </summary>
		internal void RemoveGraph(GraphWrapper graph)
		{
			if (_disposed) return;
			int res = _graphs.FindIndex(delegate(GraphWrapper g) { return ReferenceEquals(g, graph); });
			if (res < 0)
				return;
			if (graph.Visible)
				VisibleGraphsCount--;
			_graphs.RemoveAt(res);
			if (_graphs.Count == 0)
			{
				Owner.RemoveAt(Index, false);
				Dispose();
				return;
			}
			string newSortKey = _graphs[0].SortKey;
			if (string.CompareOrdinal(newSortKey, _sortKey) != 0)
				this.SortKey = newSortKey;
		}

		private List<GraphWrapper> _graphs = new List<GraphWrapper>();
		public IList<GraphWrapper> Graphs
		{
			get
			{
				// A read-only view, so callers cannot bypass AddGraph and RemoveGraph and break
				// the sort order or the visible count.
				return _graphs.AsReadOnly();
			}
		}
		public List<GraphWrapper> VisibleGraphs
		{
			get
			{
				// A new list is built on each call.
				return _graphs.FindAll(delegate(GraphWrapper graph) { return graph.Visible; });
			}
		}
		public int Index
		{
			get
			{
				return _index;
			}
			internal set
			{
				_index = value;
			}
		}

		public int IndexVisible
		{
			get
			{
				return _indexVisible;
			}
			internal set
			{
				_indexVisible = value;
			}
		}

		public int VisibleGraphsCount
		{
			get
			{
				return _visibleGraphsCount;
			}
			internal set
			{
				_visibleGraphsCount = value;
			}
		}

		public string SortKey
		{
			get
			{
				return _sortKey;
			}
			// Setting a new key removes the axis from its owner and adds it back. That keeps the
			// owning collection ordered, but it can change Index.
			internal set
			{
				if (string.CompareOrdinal(value, _sortKey) != 0)
				{
					_sortKey = value;
					if (Owner != null)
					{
						AxisCollection cln = Owner;
						cln.RemoveAt(_index, false);
						cln.Add(this);
					}
				}
			}
		}

		public bool Visible
		{
			get
			{
				return _visibleGraphsCount > 0;
			}
		}

	    #endregion

        #region Range

		/// <summary>
		/// The union of the ranges of visible graphs, skipping graphs with no range. It is null
		/// when no visible graph has a range, because min then stays above max.
		/// </summary>
		public virtual RangeD Range
		{
			get
			{
				double min = double.PositiveInfinity;
				double max = double.NegativeInfinity;
				foreach (GraphWrapper graph in VisibleGraphs)
				{
					if (graph.Range == null) continue;
					if (min > graph.Range.Min)
						min = graph.Range.Min;
					if (max < graph.Range.Max)
						max = graph.Range.Max;
				}
				if (max >= min)
					return new RangeD(min, max);
				return null;
			}
		}

		/// <summary>
		/// The bounding rectangle of the visible graphs' world rectangles. A direction with no data
		/// collapses to 0..0, so an empty axis returns a zero-sized rectangle.
		/// </summary>
		public virtual RectD WorldRect
		{
			get
			{
				double left = double.PositiveInfinity,
				       right = double.NegativeInfinity,
				       bottom = double.PositiveInfinity,
				       top = double.NegativeInfinity;
				foreach (GraphWrapper graph in VisibleGraphs)
				{
					if (graph.WorldRect == null) continue;
					if (left > graph.WorldRect.Left)
						left = graph.WorldRect.Left;
					if (right < graph.WorldRect.Right)
						right = graph.WorldRect.Right;
					if (bottom > graph.WorldRect.Bottom)
						bottom = graph.WorldRect.Bottom;
					if (top < graph.WorldRect.Top)
						top = graph.WorldRect.Top;
				}
				if (right < left)
				{
					left = 0;
					right = 0;
				}
				if (top < bottom)
				{
					bottom = 0;
					top = 0;
				}
				return new RectD(left, right, bottom, top);
			}
		}
		#endregion

        #region Draing (former Axis_Import.cs)

		//! Return true if axis contains zero at any scale.
		public virtual bool HasZero
		{
			get
			{
				return true;
			}
		}

		//! Return true if axis allows delta measurement to be shown as absolute units.
		public virtual bool AllowDeltaMeasurement
		{
			get
			{
				return true;
			}
		}

		//===================================================================================
		#region Image

		public void DrawImage(DrawBuffer g, Rectangle r, BrushDescr backgroundColorOverride)
		{
			var image = this.Image;
			if (image != null)
			{
				int width = Math.Max(0, (r.Width - image.Width) / 2);
				int height =  Math.Max(0, (r.Height - image.Height) / 2);
				r.Inflate(-width, -height);
				g.DrawImageUnscaledAndClipped(image, r);
			}
			else
			{
				g.FillRectangle(backgroundColorOverride, r);
			}
		}

		public Size ImageSize
		{
			get
			{
				var image = this.Image;
				if (image != null) return image.Size;
				// Falls back to 16x16 when there is no image, so layout still reserves space for
				// one.
				return new Size(16, 16);
			}
		}

		public Image Image
		{
			get
			{
				// With no image of its own, an axis holding exactly one graph uses that graph's
				// image.
				if (_graphs.Count == 1 && _image == null)
					return _graphs[0].Image;
				return _image;
			}
			set
			{
				// The stored image is a clone and the old one is disposed. The sizes are measured
				// before and after the swap, so ImageModified receives the real old and new sizes
				// (16x16 standing in for no image).
				if (_image == value) return;
				if (value != null && (value.Width > 64 || value.Height > 64))
					throw new ArgumentException("Max supported image size is 64x64 px.", "value");
				var oldSize = ImageSize;
				if (_image != null) _image.Dispose();
				_image = value != null ? (Image)value.Clone() : null;
				var newSize = ImageSize;
				if (ImageModified != null) ImageModified(this, oldSize, newSize);
			}
		}
		public delegate void ImageModifiedDelegate(Axis axis, Size oldSize, Size newSize);
		public event ImageModifiedDelegate ImageModified;

		#endregion
		#endregion

        #region Draing (former StandardAxis.cs)

		#region Static members

		/// <summary>
		/// The smallest precision allowed; the Precision setter raises any smaller value to this.
		/// </summary>
		public static double PrecisionLimit
		{
			get
			{
				return 1e-12;
			}
		}
		public static int PrecisionLimitDecimals
		{
			get
			{
				return 12;
			}
		}

		#endregion
		#region Localization

		static LocalizSentence localiz_Giga = null;
		static LocalizSentence localiz_Kilo = null;
		static LocalizSentence localiz_Mega = null;
		static LocalizSentence localiz_Micro = null;
		static LocalizSentence localiz_Milli = null;
		static LocalizSentence localiz_Nano = null;
		static LocalizSentence localiz_Pico = null;
		static LocalizSentence localiz_Tera = null;
		/// <summary>
		/// Builds the shared prefix sentences once per process. The lock and the Giga check stop
		/// several axes from creating them at the same time or twice.
		/// </summary>
		private static void _InitializeLocalizations()
		{
			lock (LocalizationMan.Inst)
			{
				if (localiz_Giga != null) return;
				if (localiz_Giga == null) localiz_Giga = new LocalizSentence("en", "G", "ru", "Г", "de", "G");
				if (localiz_Kilo == null) localiz_Kilo = new LocalizSentence("en", "k", "ru", "к", "de", "k");
				if (localiz_Mega == null) localiz_Mega = new LocalizSentence("en", "M", "ru", "М", "de", "M");
				if (localiz_Micro == null) localiz_Micro = new LocalizSentence("en", "μ", "ru", "мк", "de", "μ");
				if (localiz_Milli == null) localiz_Milli = new LocalizSentence("en", "m", "ru", "м", "de", "m");
				if (localiz_Nano == null) localiz_Nano = new LocalizSentence("en", "n", "ru", "н", "de", "n");
				if (localiz_Pico == null) localiz_Pico = new LocalizSentence("en", "p", "ru", "п", "de", "p");
				if (localiz_Tera == null) localiz_Tera = new LocalizSentence("en", "T", "ru", "Т", "de", "T");
			}
		}
		#endregion

		/// <summary>
		/// Set by every view or scale-offset change, and cleared by UpdateScale once the ticks are
		/// rebuilt.
		/// </summary>
		protected bool _modified = true;

		#region Main members

		/// <summary>
		/// Refills _prefix with the translations for the current culture; the Unit slot stays
		/// empty. It is called on construction, on each culture change and after deserialization.
		/// </summary>
		protected virtual void _UpdateResources()
		{
			_prefix[(int)Mult.Tera] = localiz_Tera.GetTranslation();
			_prefix[(int)Mult.Giga] = localiz_Giga.GetTranslation();
			_prefix[(int)Mult.Mega] = localiz_Mega.GetTranslation();
			_prefix[(int)Mult.Kilo] = localiz_Kilo.GetTranslation();
			_prefix[(int)Mult.Unit] = "";
			_prefix[(int)Mult.Milli] = localiz_Milli.GetTranslation();
			_prefix[(int)Mult.Micro] = localiz_Micro.GetTranslation();
			_prefix[(int)Mult.Nano] = localiz_Nano.GetTranslation();
			_prefix[(int)Mult.Pico] = localiz_Pico.GetTranslation();
		}
		#endregion

		#endregion

        #region Axis view

		#region Implementation

		//! NumberLimit structure defines the allowed range of doubles
		//! for use in axis view functions like Zoom, SetView, etc.
		//! Because values are used in linear transformation, they
		//! must be limited to avoid overflow.
		private static readonly RangeD _valid = new RangeD(
			double.MinValue / 2,
			double.MaxValue / 2);

		//! Check if number is valid.
		private static bool _IsValid(double value)
		{
			// Range check against _valid. Used to reject view parameters that would overflow the
			// linear transform.
			return _valid.Contains(value);
		}
		#endregion

		#region Fields

		//! Variables that hold axis view transformation parameters:
		//! _offs, _zoom are used to provide linear transformation from 
		//! axis coordinates to screen coordinates.
		private int _length = 1;
		/// <summary>
		/// Pixel margin at each end of the axis. SetView calls from Resize and ViewState fit the
		/// data between _bound and _length - _bound.
		/// </summary>
		private int _bound = 0;
		protected double _minValue, _maxValue;
		protected double _gridStep;
		/// <summary>
		/// Screen pixel at which world value 0 lands.
		/// </summary>
		private double _offs;
		/// <summary>
		/// Pixels per world unit. It is negative on vertical axes, so larger values are drawn
		/// higher on the screen.
		/// </summary>
		private double _zoom;
		private double _minZoom = 1e-8;
		private double _maxZoom = 1e8;
		#endregion
		#region Properties

		//! Length is the number of pixels, i.e. length of the axis on the screen.
		public int Length
		{
			get
			{
				return _length;
			}
			protected set
			{
				_length = value;
			}
		}

		//! Bound is the number of pixels from view ends.
		public int Bound
		{
			get
			{
				return _bound;
			}
			protected set
			{
				_bound = value;
			}
		}
		//! Resizes axis view.
		public virtual bool Resize(int length, int bound)
		{
			// Rejects a non-positive length or a negative bound. The bound is capped so the two
			// margins leave at least one pixel, e.g. a length of 100 allows a bound of at most 49.
			if (length <= 0 || bound < 0)
				return false;

			int maxBound = (length-1)/2;
			if (bound > maxBound)
				bound = maxBound;

			if (_length == length && _bound == bound)
				return true;

			// Store current min and max of vView parameter:
			double min = ScreenToValue(_bound);
			double max = ScreenToValue(_length - _bound);
			// Update bounds:
			_length = length;
			_bound = bound;
			// Set the saved view again in order to recalculate parameters using new bounds:
			SetView(min, max, _bound, _length-_bound);

			return true;
		}

		//! MinValue is the min axis value.
		public virtual double MinValue
		{
			get
			{
				return _minValue;
			}
		}
		//! MaxValue is the max axis value.
		public virtual double MaxValue
		{
			get
			{
				return _maxValue;
			}
		}

		protected virtual void _UpdateAxisViewRange()
		{
			// On a vertical axis pixel _length is the bottom, where the smallest value lies; on a
			// horizontal axis pixel 0 is the left end.
			double minValue = ScreenToValue(_vertical ? _length : 0);
			double maxValue = ScreenToValue(_vertical ? 0 : _length);
			if (_minValue == minValue && _maxValue == maxValue)
				return;
			_minValue = minValue;
			_maxValue = maxValue;
			_modified = true;
		}

		/// <summary>
		/// World grid step converted to pixels. After UpdateScale this is roughly 50 px or more,
		/// depending on how CorrectStep rounds the step up.
		/// </summary>
		internal double GridSize { get { return Math.Abs(_gridStep * Zoom); } }
		internal double GridStep { get { return _gridStep; } }

		protected double Offs
		{
			get
			{
				return _offs;
			}
			// A value outside the valid range resets the whole view to its default instead of
			// being stored.
			private set
			{
				if (!_IsValid(value)) {
					_ResetView(); return; }
				if (_offs == value) return;
				_offs = value;
				_UpdateAxisViewRange();
			}
		}
		protected double Zoom
		{
			get
			{
				return _zoom;
			}
			// Zero or an out-of-range value resets the view. Otherwise the value is clamped to
			// [_minZoom, _MaxZoom], or to the negated and swapped interval on a vertical axis so
			// it stays negative.
			private set
			{
				if (!_IsValid(value) || value == 0) {
					_ResetView(); return; }
				double minZoom = _vertical ? -_MaxZoom : _minZoom;
				double maxZoom = _vertical ? -_minZoom : _MaxZoom;
				value = Math.Min(Math.Max(value, minZoom), maxZoom);
				if (_zoom == value) return;
				_zoom = value;
				_UpdateAxisViewRange();
			}
		}
		public double MinZoom
		{
			get
			{
				return _minZoom;
			}
			set
			{
				// Non-positive values are ignored, which keeps the clamp interval in the Zoom
				// setter on one side of zero.
				if (value <= 0) return;
				_minZoom = value;
			}
		}

		public double MaxZoom
		{
			get
			{
				return _maxZoom;
			}
			set
			{
				if (value <= 0) return;
				_maxZoom = value;
			}
		}
		/// <summary>
		/// Effective upper zoom: the set maximum, further limited so that one precision step never
		/// spans more than a tenth of the axis length. For example, a length of 500 and a precision
		/// of 0.01 give 5000 px per unit.
		/// </summary>
		protected double _MaxZoom
		{
			get
			{
				return Math.Min(_maxZoom, Length / 10.0 / _precision);
			}
		}
		#endregion

		#region Actions

		//! Reset view to default.
		protected virtual void _ResetView()
		{
			// Shows -10..10 across the whole current length with no margins.
			SetView(-10.0, 10.0, 0, _length);
		}

		public virtual double ScreenToValue(double pixel)
		{
			return (pixel-_offs)/_zoom;
		}

		public virtual double ValueToScreen(double value)
		{
			return value*_zoom + _offs;
		}

		/// <summary>
		/// Clamps the mapped pixel to the Int16 range. Positive infinity gives Int16.MaxValue;
		/// negative infinity and NaN give Int16.MinValue.
		/// </summary>
		public virtual double ValueToScreenSaturated(double value)
		{
			if (Double.IsNegativeInfinity(value) || Double.IsNaN(value))
				return Int16.MinValue;
			if (Double.IsPositiveInfinity(value))
				return Int16.MaxValue;
			double pixel = ValueToScreen(value);
			if (pixel > Int16.MaxValue)
				return Int16.MaxValue;
			if (pixel < Int16.MinValue)
				return Int16.MinValue;
			return pixel;
		}

		/// <summary>
		/// On this linear axis every value gets the same world width per pixel, the inverse of the
		/// zoom.
		/// </summary>
		public virtual double GetPixelWeight(double axisValue)
		{
			return Math.Abs(1 / _zoom);
		}

		/// <summary>
		/// Positive pixels move the content toward lower screen coordinates, because the offset is
		/// reduced by that amount. Non-finite input is ignored.
		/// </summary>
		public virtual void ScrollView(double pixels)
		{
			if (!Check.Valid(pixels))
				return;
			_modified = true;
			Offs = _offs - pixels;
		}
		/// <summary>
		/// Scales the zoom and then scrolls so the value under the given pixel stays there. For
		/// example, zoom 10, offs 0, center 100 and mult 2: value 10 now maps to 200, and a scroll
		/// of 100 puts it back at 100. The zoom clamp can make the real factor differ from mult.
		/// </summary>
		public virtual void ZoomView(double mult, double center)
		{
			if (mult == 1) return;

			if (!_IsValid(mult) || mult <= 0)
			{
				string strError = @"Allowed range is [double.MinValue / 2, double.MaxValue / 2] due to internal constraints";
				throw new ArgumentOutOfRangeException("mult", mult, strError);
			}

			double valueCenter = ScreenToValue(center);
			Zoom *= mult;
			ScrollView(ValueToScreen(valueCenter) - center);
		}
		/// <summary>
		/// Fits value1..value2 onto pixel1..pixel2 in either order. Values are swapped into
		/// descending order on vertical axes and ascending on horizontal ones, so the zoom sign
		/// matches the axis. With equal pixels or equal values only the midpoint is centred and the
		/// zoom is kept. Invalid values are ignored, but _modified is still set.
		/// </summary>
		public virtual void SetView(double value1, double value2, int pixel1, int pixel2)
		{
			_modified = true;
			if (!_IsValid(value1) || !_IsValid(value2))
				return;

			if (pixel1 > pixel2)
			{
				int q = pixel1; pixel1 = pixel2; pixel2 = q;
			}

			// Sets the zoom sign: a vertical axis needs value1 > value2 so that (pixel2 - pixel1)
			// / (value2 - value1) comes out negative.
			if ((value1 > value2) != _vertical)
			{
				double q = value1; value1 = value2; value2 = q;
			}

			if (pixel1 != pixel2 && value1 != value2)
			{
				Zoom = (pixel2 - pixel1) / (value2 - value1);
			}
			ScrollView(ValueToScreen((value1 + value2) / 2) - (pixel1 + pixel2) / 2.0);
		}
		#endregion

		#region AxisTracker

		private AxisTracker _tracker;
		public AxisTracker Tracker
		{
			get
			{
				return _tracker;
			}
			// Null installs a fresh tracker for this axis. A tracker bound to another axis is
			// refused, because it would convert coordinates through the wrong view.
			set
			{
				if (value == null)
					value = new AxisTracker(this);
				else if (value.Axis != this)
					throw new Exception("Can't set axis tracker that belongs to another axis!");
				_tracker = value;
			}
		}
		#endregion
		#endregion

        #region Scale

		#region Primitive type ScaleTick

		//! ScaleTick stores information about
		//! tick's world coordinate, client coordinate on the screen,
		//! text representation and some other parameters.
		public struct ScaleTick : IComparable<ScaleTick>
		{
			//! Value is a coordinate in world space (meters or something else).
			public double Value;
			//! Text is string representation of value.
			public string Text;
			//! Position is a coordinate in screen space.
			public double Position;
			//! Size is the length of tick.
			public int Size;
			public bool IsMajor;
			public bool IsZero;
			//! True if should control grid
			public bool IsGrid;

			/// <summary>
			/// Ticks compare by world value only; FindScaleTickValueAt relies on this for its
			/// binary search.
			/// </summary>
			public int CompareTo(ScaleTick tick)
			{
				return Value.CompareTo(tick.Value);
			}

			public override string ToString()
			{
				return string.Format("Value={0}, Text='{1}', Position={2}", Value, Text, Position);
			}
		}
		#endregion

		#region Main members

		//! Contains ticks that are drawn. They are stored depending on its value.
		protected readonly List<ScaleTick> _scaleTicks = new List<ScaleTick>();

		//! Shows how much to add to value to get absolute coord, we don't use Value + _scaleOffs because
		//! many intermediate calculations will be true.
		private double _scaleOffs;
		private int _scaleTickSize = 8;
		private int _scaleSubTickSize = 6;
		#endregion

		#region Properties

		public IList<ScaleTick> GridTicks
		{
			get
			{
				List<ScaleTick> gridTicks = new List<ScaleTick>();
				foreach (ScaleTick tick in _scaleTicks)
					if (tick.IsGrid)
						gridTicks.Add(tick);
				return gridTicks.AsReadOnly();
			}
		}

		//! Array that holds all ticks.
		public IList<ScaleTick> ScaleTicks
		{
			get
			{
				return _scaleTicks.AsReadOnly();
			}
		}

		/// <summary>
		/// Snaps a value to the nearest tick within distance pixels. It binary-searches the ticks
		/// by value, then compares pixel distances to the neighbours on each side; on a tie the
		/// lower tick wins. The ticks must come from an up-to-date UpdateScale, since they are
		/// assumed sorted. With no match, or on any exception, result is NaN and false is returned.
		/// </summary>
		public bool FindScaleTickValueAt(double axisValue, int distance, out double result)
		{
			ScaleTick ti = new ScaleTick();
			ti.Value = axisValue;
			ti.Position = ValueToScreen(axisValue);
			try
			{
				int ind = _scaleTicks.BinarySearch(ti);
				if (ind >= 0)
				{
					result = _scaleTicks[ind].Value;
					return true;
				}

				ind = ~ind;

				// An index at either end of the list has no neighbour on that side, so that
				// distance becomes infinity and never wins.
				double distLeft = (ind > 0) ? Math.Abs(ti.Position - _scaleTicks[ind - 1].Position) : Double.PositiveInfinity;
				double distRight = (ind < _scaleTicks.Count) ? Math.Abs(_scaleTicks[ind].Position - ti.Position) : Double.PositiveInfinity;
				if (distLeft <= distance && distLeft <= distRight)
				{
					result = _scaleTicks[ind-1].Value;
					return true;
				}
				else if (distRight <= distance && distRight < distLeft)
				{
					result = _scaleTicks[ind].Value;
					return true;
				}
			}
			catch (Exception)
			{
			}

			result = Double.NaN;
			return false;
		}

		//! Receives a step and rounds its magnitude up to (1,2,5,10)*10^(exp),
		//! keeping the sign.
		//! The output also contains the number of subdivisions of the returned step:
		//! 2 for 1*10^(exp), otherwise 10. A zero step gives 1 with 10 subdivisions.
		public static double CorrectStep(double step, out int subSteps)
		{
			if (step == 0)
			{
				subSteps = 10;
				return 1;
			}

			bool negative = step < 0;
			if (step < 0)
				step = -step;

			// For example, 0.37 gives exp -1 and base 0.1; ceil(3.7) = 4 falls in the 3..5 band,
			// so the step becomes 0.5 with 10 subdivisions. 1.0 gives ceil(1) = 1 and stays 1 with
			// 2 subdivisions.
			int exp = (int)Math.Floor(Math.Log10(step));
			double value = Math.Pow(10.0, exp);
			subSteps = (int)Math.Ceiling(step / value);
			if (subSteps > 5)
			{
				subSteps = 10;
				value *= 10;
			}
			else if (subSteps > 2)
			{
				subSteps = 10;
				value *= 5;
			}
			else if (subSteps > 1)
			{
				subSteps = 10;
				value *= 2;
			}
			else
			{
				subSteps = 2;
			}
			if (negative)
				value = -value;
			return value;
		}
		/// <summary>
		/// Does nothing unless the view or scale offset changed. The world range is shifted by
		/// _scaleOffs, so labels show values relative to that offset while positions use absolute
		/// values. For example, zoom 10 px/unit gives a raw step of 5, which CorrectStep keeps at 5
		/// with 10 sub-ticks of 0.5.
		/// </summary>
		public virtual void UpdateScale()
		{
			if (!_modified)
				return;
			_modified = false;
			_scaleTicks.Clear();
			// Aims for about 50 pixels between major ticks, before CorrectStep rounds the step up
			// to a 1-2-5 value.
			_gridStep = Math.Abs(50.0 / _zoom);
			int subSteps;
			_gridStep = CorrectStep(_gridStep, out subSteps);
			double begin = _minValue - _scaleOffs;
			double end = _maxValue - _scaleOffs;
			// Starts at the step multiple at or below the visible start, and adds one extra step,
			// so ticks cover both ends of the view.
			double beginStepVal = Math.Floor(begin / _gridStep) * _gridStep;
			int number = (int)Math.Ceiling((end - begin) / _gridStep) + 1;
			for (int i = 0; i < number; i++)
			{
				ScaleTick tick = new ScaleTick();
				tick.Value = beginStepVal;
				tick.Position = ValueToScreen(beginStepVal + _scaleOffs);
				tick.Size = _scaleTickSize;
				tick.Text = FormatValue(beginStepVal, (ValueFormater)null);
				tick.IsMajor = true;
				tick.IsGrid = true;
				// Marks the major tick nearest zero: any major tick closer to zero than one
				// sub-step.
				tick.IsZero = Math.Abs(tick.Value) < _gridStep / subSteps;
				_scaleTicks.Add(tick);

				if (subSteps > 1)
				{
					double value = tick.Value;
					double subStep = _gridStep / subSteps;
					for (int j = 1; j < subSteps; j++)
					{
						value += subStep;
						ScaleTick newTick = new ScaleTick();
						newTick.IsMajor = false;
						newTick.IsGrid = false;
						newTick.Value = value;
						newTick.Position = ValueToScreen(value + _scaleOffs);
						newTick.Size = _scaleSubTickSize;
						// The middle sub-tick (e.g. the 5th of 10) is drawn 2 px longer.
						if (j * 2 == subSteps)
							newTick.Size += 2;
						newTick.Text = "";
						_scaleTicks.Add(newTick);
					}
				}

				beginStepVal += _gridStep;
			}
		}
		public double ScaleOffset
		{
			get
			{
				return _scaleOffs;
			}
			// Changing it forces the next UpdateScale to rebuild the labels. Values outside the
			// valid range throw instead of being ignored.
			set
			{
				if (_scaleOffs == value)
					return;
				if (!_IsValid(value))
					throw new ArgumentOutOfRangeException("ScaleOffset", value, @"Allowed range is [double.MinValue / 2, double.MaxValue / 2] due to internal constraints");
				_scaleOffs = value;
				_modified = true;
			}
		}

		public int ScaleTickSize
		{
			get
			{
				return _scaleTickSize;
			}
			set
			{
				// Negative sizes are ignored.
				if (value < 0)
					return;
				_scaleTickSize = value;
			}
		}
		public int ScaleSubTickSize
		{
			get
			{
				return _scaleSubTickSize;
			}
			set
			{
				if (value < 0)
					return;
				_scaleSubTickSize = value;
			}
		}

		public bool ShowZeroArrow { get; set; }
		public bool ShowZeroLevel { get; set; }

		/// <summary>
		/// False when the arrow is hidden or the mouse is off the axis; otherwise true within
		/// distance pixels of where value 0 is drawn.
		/// </summary>
		public bool IsMouseOverZeroArrow(int mousePosition, int distance)
		{
			if (!ShowZeroArrow || mousePosition < 0 || mousePosition >= Length)
				return false;
			double arrowPixel = ValueToScreenSaturated(0.0);
			return Math.Abs(arrowPixel - mousePosition) <= distance;
		}

		public bool IsZeroLevelVisible(out int pixel)
		{
			
			// The pixel is -1 when the zero level is hidden, so the range test fails. The
			// saturated mapping keeps a far-off zero outside 0..Length.
			pixel = ShowZeroLevel ? (int)ValueToScreenSaturated(0.0) : -1;
			return pixel >= 0 && pixel < Length;
		}
		#endregion

		#endregion

		#region Text formating

		public ValueFormater ValueFormater;

		#region Precision

		//! Smallest step of the scale - minimum significant value.
		protected double _precision = PrecisionLimit;
		public virtual double Precision
		{
			get
			{
				return _precision;
			}
			set
			{
				// float.MinValue is accepted as a request for the finest precision and is raised
				// to PrecisionLimit below. Other values must lie in [0, 1]. The result is rounded
				// to 12 decimals to strip float noise.
				if (value == float.MinValue)
					value = 0;
				else if (value < 0 || value > 1)
					throw new ArgumentOutOfRangeException();
				_precision = Math.Max(value, PrecisionLimit);
				_precision = Math.Round(_precision, PrecisionLimitDecimals);
			}
		}

		public int PrecisionDecimals
		{
			get
			{
				return GetPrecisionDecimals(_precision);
			}
		}
		/// <summary>
		/// Turns a precision into a count of decimals, e.g. 0.05 gives floor(-1.30) = -2, so 2
		/// decimals. Log10 is rounded to 5 places first so that 0.001 yields exactly 3 despite
		/// float error. The result is clamped to 0..15.
		/// </summary>
		private static int GetPrecisionDecimals(double precision)
		{
			precision = ValidatePrecision(precision);
			int precisionDecimals = (int)(-Math.Floor(Math.Round(Math.Log10(precision), 5)));
			return Math.Min(Math.Max(precisionDecimals, 0), 15);
		}
		/// <summary>
		/// NaN or infinity becomes 1, and a negative precision loses its sign.
		/// </summary>
		private static double ValidatePrecision(double precision)
		{
			if (double.IsNaN(precision) || double.IsInfinity(precision))
				precision = 1;
			if (precision < 0)
				precision = -precision;
			return precision;
		}

		#endregion

		public bool ScaleHeaderVisible { get; set; }
		public bool ScaleHeaderEnabled { get; set; }
		protected string _headerMin = string.Empty;
		public string HeaderMin
		{
			get
			{
				return _headerMin;
			}
		}
		protected string _headerMax = string.Empty;
		public string HeaderMax
		{
			get
			{
				return _headerMax;
			}
		}

		//! Prefixes, weights and metrics: contain values names with prefixes,
		//! with their weights and with smallest measurable value on this weight.
		protected string[] _prefix = { "T", "G", "M", "k", "", "m", "u", "n", "p" };
		/// <summary>
		/// The multiplier for each prefix index. aj holds the magnitude a value must reach before
		/// FormatValue uses that prefix.
		/// </summary>
		protected double[] _weight = { 1e12, 1e9, 1e6, 1e3, 1, 1e-3, 1e-6, 1e-9, 1e-12 };
		protected double[] aj = { 1e12, 1e9, 1e6, 1e3, 1e-1, 1e-4, 1e-7, 1e-10, 1e-13 };

		/// <summary>
		/// Picks a precision from the current zoom: the power of ten at or below the world width of
		/// one pixel, e.g. 0.037 per pixel gives 0.01.
		/// </summary>
		public virtual string FormatValueByView(double axisValue)
		{
			double pixelWeight = GetPixelWeight(axisValue);
			pixelWeight = Math.Pow(10, Math.Floor(Math.Log10(pixelWeight)));
			return FormatValue(axisValue, pixelWeight);
		}
		public virtual string FormatValue(double axisValue, ValueFormater format = null)
		{
			if (format == null)
				return this.FormatValue(axisValue, _precision);
			return format.ValueToString(axisValue);
		}
		/// <summary>
		/// Rounds the magnitude to the precision, then walks the allowed prefixes from largest to
		/// smallest and uses the first whose aj threshold the value reaches; the smallest allowed
		/// prefix is the fallback. For example, 0.005 with precision 0.001 passes the unit
		/// threshold of 0.1, fails it, and reaches Milli (0.005 &gt; 1e-4), giving "5m". Anything
		/// below half the precision prints "0".
		/// </summary>
		public virtual string FormatValue(double axisValue, double precision)
		{
			if (double.IsInfinity(axisValue) || double.IsNaN(axisValue))
				return axisValue.ToString(CultureInfo.InvariantCulture);

			precision = ValidatePrecision(precision);

			bool negative = axisValue < 0;
			if (negative)
				axisValue = -axisValue;
			double v2;
			// Below 1 the value is rounded to decimal places; otherwise it is rounded to whole
			// multiples, e.g. 1234 at precision 100 becomes 1200.
			if (precision < 1)
			{
				int precisionDecimals = GetPrecisionDecimals(precision);
				v2 = Math.Round(axisValue, precisionDecimals);
			}
			else
			{
				v2 = Math.Round(axisValue / precision) * precision;
			}
			if (v2 < precision / 2)
				return "0";

			int min = Math.Min((int)LimitUnitsMin, (int)LimitUnitsMax);
			int max = Math.Max((int)LimitUnitsMin, (int)LimitUnitsMax);
			for (int i = min; i <= max; i++)
			{
				if (i == max ||
					_weight[i] < 1 && aj[i] < v2 ||
					_weight[i] >= 1 && aj[i] <= v2)
					return (negative ? "-" : "") + (v2 / _weight[i]).ToString("g7") + _prefix[i];
			}

			return "0";
		}
		/// <summary>
		/// Reads text written with a unit prefix, e.g. "2.5k" gives 2500 and "3,5m" gives 0.0035.
		/// Prefixes match case-sensitively, so "m" and "M" differ. A comma counts as the decimal
		/// separator. On failure the result is NaN and false.
		/// </summary>
		public virtual bool TryParse(string text, out double value)
		{
			double baseMul = 1.0;
			text = text.Trim(" \t".ToCharArray());
			int found = -1;
			for (int i = 0; i < _prefix.Length; i++)
				if (_prefix[i].Length > 0 &&
					text.EndsWith(_prefix[i], StringComparison.Ordinal) &&
					(found < 0 || _prefix[i].Length > _prefix[found].Length))
					found = i;
			if (found >= 0)
			{
				// The longest matching prefix wins, and the multiplier is taken from _weight.
				baseMul = _weight[found];
				text = text.Substring(0, text.Length - _prefix[found].Length);
			}
			text = text.Replace(',', '.');
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				value = double.NaN;
				return false;
			}
			value = value * baseMul;
			return true;
		}

		/// <summary>
		/// Formats the difference as an ordinary value, so the same prefixes and rounding apply.
		/// </summary>
		public virtual string FormatValueDelta(double valueMax, double valueMin, double precision)
		{
			return FormatValue(valueMax - valueMin, precision);
		}

		public virtual string FormatValueDelta(double valueMax, double valueMin)
		{
			return FormatValueDelta(valueMax, valueMin, _precision);
		}

		#endregion

		#region Measurement tools

		//! List of all measurement tools.
		protected List<AxisMeasureTool> _measTools = new List<AxisMeasureTool>();
		//! Returns the whole list of measurement tools.
		public IList<AxisMeasureTool> MeasTools { get { return _measTools.AsReadOnly(); } }

		public virtual AxisMeasureTool AddMeasTool(Theme theme, string buttonText)
		{
			var tool = new AxisMeasureTool(this, theme, buttonText);
			AddMeasTool(tool);
			return tool;
		}
		public virtual AxisMeasureTool AddMeasTool(Theme theme)
		{
			var tool = new AxisMeasureTool(this, theme, null);
			AddMeasTool(tool);
			return tool;
		}
		/// <summary>
		/// The tool must already be bound to this axis. MeasToolInserted then receives its index,
		/// which is always the last one.
		/// </summary>
		public virtual AxisMeasureTool AddMeasTool(AxisMeasureTool tool)
		{
			if (tool == null)
				throw new ArgumentNullException("tool");
			if (tool.Axis != this)
				throw new ArgumentException("Can't attach measurement tool that is attached to another axis!", "tool");
			_measTools.Add(tool);
			if (MeasToolInserted != null) MeasToolInserted(_measTools.Count - 1, tool);
			return tool;
		}
		public void RemoveMeasTool(AxisMeasureTool tool)
		{
			RemoveMeasTool(tool, false);
		}
		/// <summary>
		/// A tool that belongs to another axis, or that is not in the list, is silently ignored.
		/// Outside disposal the tool is collapsed first. Listeners are notified before the tool is
		/// disposed.
		/// </summary>
		internal void RemoveMeasTool(AxisMeasureTool tool, bool disposing)
		{
			if (tool == null)
				throw new ArgumentNullException("tool");
			if (tool.Axis == this && _measTools.Contains(tool))
			{
				if (!disposing)
					tool.Collapsed = true;
				_measTools.Remove(tool);
				if (MeasToolRemoved != null) MeasToolRemoved(tool);
				tool.Dispose();
			}
		}
		public delegate void OnMeasToolInserted(int pos, AxisMeasureTool tool);
		public delegate void OnMeasToolRemoved(AxisMeasureTool tool);
		public event OnMeasToolInserted MeasToolInserted;
		public event OnMeasToolRemoved MeasToolRemoved;
		#endregion

		#region IAxis

		#region Styles

		//---------------------------------------
		// ThemeBrush

		private ThemeBrush _themeBrush;
		public ThemeBrush ThemeBrushOverride { get { return _themeBrush; } set { _themeBrush = value; } }
		/// <summary>
		/// An explicit brush turns into a pen through _penModifFromBrush; otherwise a lone graph
		/// supplies its pen; several or no graphs give null.
		/// </summary>
		public PenDescr PenDescr
		{
			get
			{
				if (_themeBrush != null)
					return _penModifFromBrush.GetPen(_themeBrush.Info);
				if (_graphs.Count == 1)
					return _graphs[0].ThemePen.Info;
				return null;
			}
		}

		private readonly PenDescrModif _penModifFromBrush = PenDescrModif.CreatePenFromBrushModif();

		public BrushDescr BrushDescr
		{
			get
			{
				if (_themeBrush != null)
					return _themeBrush.Info;
				if (_graphs.Count == 1)
					return _graphs[0].Graph.ThemePenToBrush;
				return null;
			}
		}

		public Color Color
		{
			// Creates a brush on first use and ignores the same colour again. A brush without an
			// ID is updated in place. A theme brush is replaced by an unbound copy with the new
			// colour, so UpdateStyleFromTheme no longer overrides it.
			set
			{
				if (_themeBrush == null)
				{
					_themeBrush = new ThemeBrush(value);
					return;
				}
				if (value == _themeBrush.Info.Color)
					return;
				BrushDescr clone = _themeBrush.Info.Clone();
				clone.Color = value;
				if (_themeBrush.ID == null)
				{
					_themeBrush.Info = clone;
				}
				else
					_themeBrush = new ThemeBrush(null, _themeBrush.Name, clone);
			}
		}

		#endregion

		/// <summary>
		/// Looks up the ID-bound brush again in the new theme, then passes the theme on to each
		/// measurement tool.
		/// </summary>
		public void UpdateStyleFromTheme(Theme theme)
		{
			if (_themeBrush != null && _themeBrush.ID != null)
				_themeBrush = theme.FindElementByID<ThemeBrush>(_themeBrush.ID);
			foreach (AxisMeasureTool tool in this.MeasTools)
				tool.UpdateStyleFromTheme(theme);
		}
		#endregion

		#region ISerializer - Specialization

		private static readonly int TypeID = "GraphComponent.Graph.Axes.Axis".GetHashCode();

		/// <summary>
		/// Used for deserialization: only the static prefixes are prepared here. The per-instance
		/// prefixes are filled at the end of DeserializeProperties.
		/// </summary>
		protected Axis() { _InitializeLocalizations(); }

		public virtual int GetVersion()
		{
			return Version;
		}

		public virtual int GetTypeId()
		{
			return TypeID;
		}

		/// <summary>
		/// Must add up exactly the fields SerializeProperties writes, in the same order, including
		/// each measurement tool's own size.
		/// </summary>
		public virtual int GetSize()
		{
			int size = Serializer.GetSize(Version);
			size += Serializer.GetSize(_name);
			size += Serializer.GetSize(_units);
			size += Serializer.GetSize(_text);
			size += Serializer.GetSize(_vertical);
			size += Serializer.GetSize(_modified);
			size += Serializer.GetSize(_length);
			size += Serializer.GetSize(_bound);
			size += Serializer.GetSize(_minValue);
			size += Serializer.GetSize(_maxValue);
			size += Serializer.GetSize(_gridStep);
			size += Serializer.GetSize(_offs);
			size += Serializer.GetSize(_zoom);
			size += Serializer.GetSize(_minZoom);
			size += Serializer.GetSize(_maxZoom);
			size += Serializer.GetSize(_tracker);
			size += Serializer.GetSize(_scaleOffs);
			size += Serializer.GetSize(_scaleTickSize);
			size += Serializer.GetSize(_scaleSubTickSize);
			size += Serializer.GetSize(_precision);
			size += Serializer.GetSize(this.ScaleHeaderEnabled);
			size += Serializer.GetSize(this.ScaleHeaderVisible);
			size += Serializer.GetSize(_headerMin);
			size += Serializer.GetSize(_headerMax);
			size += Serializer.GetSize(_themeBrush);
			size += Serializer.GetSize(_measTools.Count);
			foreach (AxisMeasureTool tool in _measTools)
				size += tool.GetSize();
			return size;
		}

		public void Serialize(BinaryWriter binWriter)
		{
			Serializer.Serialize(this, binWriter);
		}

		/// <summary>
		/// Refuses a serializer created for another object. The write order below is the stored
		/// format, so DeserializeProperties and GetSize must change in step with it.
		/// </summary>
		public virtual void SerializeProperties(Serializer s)
		{
			// If this check throws, child method may be not overriden
			// properly - wrong signature, or someone called this method
			// directly from somewhere, or explicitly specified Altalia.Serialization.ISerializer.
			if (s.ParentObject != this)
				throw new ArgumentException(@"Serializer must be created from this object!", "s");


			s.Write(Version);
			s.Write(_name);
			s.Write(_units);
			s.Write(_text);
			s.Write(_vertical);
			s.Write(_modified);
			s.Write(_length);
			s.Write(_bound);
			s.Write(_minValue);
			s.Write(_maxValue);
			s.Write(_gridStep);
			s.Write(_offs);
			s.Write(_zoom);
			s.Write(_minZoom);
			s.Write(_maxZoom);
			s.Write(_tracker);
			s.Write(_scaleOffs);
			s.Write(_scaleTickSize);
			s.Write(_scaleSubTickSize);
			s.Write(_precision);
			s.Write(this.ScaleHeaderEnabled);
			s.Write(this.ScaleHeaderVisible);
			s.Write(_headerMin);
			s.Write(_headerMax);
			s.Write(_themeBrush);
			s.Write(_measTools.Count);
			for (int i = 0; i < _measTools.Count; i++)
				s.Write(_measTools[i]);
		}

		public virtual void DeserializeProperties(Deserializer s)
		{
			// A stored version below 1 skips every field, leaving the object as the protected
			// constructor made it.
			int version = s.ReadInt32();
			if (version >= 1)
			{
				_name = s.ReadString();
				_units = s.ReadString();
				_text = s.ReadString();
				_vertical = s.ReadBoolean();
				_modified = s.ReadBoolean();
				_length = s.ReadInt32();
				_bound = s.ReadInt32();
				_minValue = s.ReadDouble();
				_maxValue = s.ReadDouble();
				_gridStep = s.ReadDouble();
				_offs = s.ReadDouble();
				_zoom = s.ReadDouble();
				_minZoom = s.ReadDouble();
				_maxZoom = s.ReadDouble();
				_tracker = s.Read<AxisTracker>();
				_scaleOffs = s.ReadDouble();
				_scaleTickSize = s.ReadInt32();
				_scaleSubTickSize = s.ReadInt32();
				_precision = s.ReadDouble();
				this.ScaleHeaderEnabled = s.ReadBoolean();
				this.ScaleHeaderVisible = s.ReadBoolean();
				_headerMin = s.ReadString();
				_headerMax = s.ReadString();
				_themeBrush = s.Read<ThemeBrush>();
				int count = s.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					// Tools go through AddMeasTool, so each must come back bound to this axis and
					// MeasToolInserted fires for each one.
					this.AddMeasTool(s.Read<AxisMeasureTool>());
				}
			}

			// Prefix strings are not stored, so they are rebuilt for the current culture.
			_UpdateResources();
		}
		#endregion
	}
	#endregion
}
