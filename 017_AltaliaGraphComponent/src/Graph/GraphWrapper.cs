/*
 * Wraps a SimpleGraph with the state the graph component keeps around it: a unique ID, owner and
 * index positions, an axis, an optional small icon and a filter mark count. Effective visibility
 * combines the graph's own flag with that count. The Visible and FilteredMarksCnt setters keep the
 * axis's VisibleGraphsCount in step whenever effective visibility flips. The Axis setter and
 * Dispose detach the wrapper from its old axis, and the public constructors attach it to a given
 * or newly created axis. Name, Group, Units, Color and Plotter forward to the wrapped graph, so
 * they need one to be set.
 */
using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.ValueTypes;
using Altalia.Signals;
using Altalia.Themes;
using System;
using System.Drawing;
using System.Threading;

namespace Altalia.GraphComponent.Graph
{
	public class GraphWrapper : IDisposable, IComparable<GraphWrapper>
	{
		private SimpleGraph _graph;
		private int _filteredMarksCnt;
		private static int _nextID;
		/// <summary>
		/// Interlocked keeps IDs distinct when wrappers are created on several threads; GraphFilter
		/// uses this value as its key.
		/// </summary>
		public readonly int UniqueID = Interlocked.Increment(ref _nextID);

		/// <summary>
		/// All graph's values must be in range
		/// </summary>
		public RangeD Range = new RangeD(double.NaN, double.NaN);
		/// <summary>
		/// All graph's values must be inside this rect
		/// </summary>
		public RectD WorldRect;

		private GraphCollection _owner;
		private int _index;
		private int _indexVisible;
		private Axis _axis;
		private bool _disposed;
		private Image _image;

		public SimpleGraph Graph
		{
			get { return _graph; }
			set
			{
				// The replaced graph is disposed here, so it must not be used after being swapped
				// out.
				_graph?.Dispose();
				_graph = value;
			}
		}

		public void ClearMarkers()
		{
			_graph?.ClearMarkers();
		}

		#region Graph transition

		public string Group
		{
			get { return Graph.Group; }
			set { Graph.Group = value; }
		}

		public string Name
		{
			get { return Graph.Name; }
			set { Graph.Name = value; }
		}

		public string Units
		{
			get { return _graph.Units; }
			set { _graph.Units = value; }
		}
		#endregion

		/// <summary>
		/// Graph visible flag and graphs shown flag of filter.
		/// </summary>
		public bool Visible
		{
			get
			{
				// Visible only if not disposed, the graph's own flag is set and no filter holds a
				// mark; e.g. Graph.Visible true with a count of 2 reads false.
				return !_disposed && Graph.Visible && _filteredMarksCnt == 0;
			}
			set
			{
				// While filtered, the graph stays hidden either way, so only its own flag changes
				// and the axis count is left for FilteredMarksCnt to adjust when the last mark
				// goes.
				if (_filteredMarksCnt > 0)
				{
					Graph.Visible = value;
					return;
				}
				// Unfiltered, a real flag change flips effective visibility, so the axis count
				// moves by exactly one.
				if (Graph.Visible == value) return;
				if (_axis != null)
				{
					if (value)
						_axis.VisibleGraphsCount++;
					else
						_axis.VisibleGraphsCount--;
				}
				Graph.Visible = value;
			}
		}

		internal int FilteredMarksCnt
		{
			get { return _filteredMarksCnt; }
			set
			{
				// Effective visibility is compared before and after, so the axis count changes
				// only on a flip; e.g. a count going from 1 to 0 with Graph.Visible true adds one.
				bool oldVis = _filteredMarksCnt == 0 && Graph.Visible;
				// Counts below zero are clamped to zero.
				_filteredMarksCnt = Math.Max(0, value);
				bool newVis = _filteredMarksCnt == 0 && Graph.Visible;
				if (oldVis != newVis && Axis != null)
				{
					if (newVis)
						Axis.VisibleGraphsCount++;
					else
						Axis.VisibleGraphsCount--;
				}
			}
		}

		#region Graph transition
		public Color Color
		{
			get { return Graph.Plotter.Color; }
			set { Graph.Plotter.Color = value; }
		}

		internal ThemePen ThemePen => Graph.ThemePen;
		public void UpdateStyleFromTheme(Theme theme)
		{
			IPlotter plotter = Graph.Plotter;
			while (plotter != null)
			{
				// Pens carrying a theme ID are replaced by the theme element with that ID, while
				// pens without one keep their own style; the loop follows the sub-plotter chain
				// until a plotter has no adaptor.
				if (plotter.ThemePen != null && plotter.ThemePen.ID != null)
					plotter.ThemePen = theme.FindElementByID<ThemePen>(plotter.ThemePen.ID);
				if (plotter.SubPlotterAdaptor == null) break;
				plotter = plotter.SubPlotterAdaptor.Plotter;
			}

			foreach (Marker.Marker m in _graph.Markers)
				m.UpdateStyleFromTheme(theme);
		}

		public IPlotter Plotter
		{
			get { return _graph.Plotter; }
			set { _graph.Plotter = value; }
		}

		#endregion

		#region Graph and Markers ordering

		#region Owner, Index

		/// <summary>
		/// GraphsList that this Graph to be contained.
		/// </summary>
		public GraphCollection Owner
		{
			get { return _owner; }
			internal set { _owner = value; }
		}

		/// <summary>
		/// Index in owner's graph list
		/// </summary>
		public int Index
		{
			get { return _index; }
			internal set { _index = value; }
		}

		public int IndexVisible
		{
			get { return _indexVisible; }
			internal set { _indexVisible = value; }
		}

		#endregion

		public string SortKey { get { return _graph.SortKey; } }

		public int CompareTo(GraphWrapper graph)
		{
			// Ordinal comparison, so the order of sort keys does not depend on culture.
			return string.Compare(SortKey, graph.SortKey, StringComparison.Ordinal);
		}

		public override string ToString()
		{
			return SortKey;
		}

		#endregion

		public Axis Axis
		{
			get { return _axis; }
			set
			{
				// Null is ignored, so this setter cannot clear the axis; moving to another axis
				// removes the wrapper from the old one first.
				if (value == null || value == _axis) return;
				if (_axis != null)
					_axis.RemoveGraph(this);
				_axis = value;
				if (_axis != null)
					_axis.AddGraph(this);
			}
		}

		public GraphWrapper(SimpleGraph graph) : this(graph, null)
		{ }

		public GraphWrapper(SimpleGraph graph, Axis axis)
		{
			_graph = graph;
			_axis = axis;
			// Without a given axis, a non-null graph gets a new axis of its own, carrying the
			// graph's sort key.
			if (_axis == null && graph != null)
			{
				_axis = new Axis(true) { SortKey = graph.SortKey, };
			}
			_axis?.AddGraph(this);
			WorldRect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN);
		}
		internal GraphWrapper(GraphWrapper template, Axis parentAxis)
		{
			// Copies the graph, world rectangle, range, mark count and a clone of the image, and
			// stores the given axis as this copy's axis.
			_graph = new SimpleGraph(template._graph);
			_axis = parentAxis;
			WorldRect = template.WorldRect != null ? new RectD(template.WorldRect) : null;
			Range = template.Range;
			_filteredMarksCnt = template._filteredMarksCnt;
			if (template._image != null)
				_image = (Image)template._image.Clone();
		}

		public void Dispose()
		{
			// dispose only once!
			if (_disposed)
				return;

			_disposed = true;

			_axis?.RemoveGraph(this);
			_axis = null;

			_graph?.Dispose();
			_graph = null;
			_image?.Dispose();
			_image = null;
		}

		public void DrawImage(DrawBuffer g, Rectangle r)
		{
			if (_image != null)
			{
				// Centres the image; e.g. a 16x16 image in a 40x20 rectangle gives offsets 12 and
				// 2, shrinking the rectangle to 16x16. When a side of the image is larger than the
				// rectangle, the offset is 0 and the image is clipped.
				int offsetX = Math.Max(0, (r.Width - _image.Width) / 2);
				int offsetY = Math.Max(0, (r.Height - _image.Height) / 2);

				r.Inflate(-offsetX, -offsetY);
				g.DrawImageUnscaledAndClipped(_image, r);
			}
			else
			{
				// Without an image, the rectangle is filled with a brush derived from the
				// plotter's pen.
				g.FillRectangle(_graph.ThemePenToBrush, r);
			}
		}

		public event ImageModifiedDelegate ImageModified;

		public Size ImageSize
		{
			get
			{
				if (_image != null)
					return _image.Size;
				// 16x16 is the size reported when there is no image.
				return new(16, 16);
			}
		}

		public Image Image
		{
			get { return _image; }
			set
			{
				if (_image == value) return;
				// Images wider or taller than 64 pixels are rejected before any state changes.
				if (value != null && (value.Width > 64 || value.Height > 64))
					throw new ArgumentException("Max supported image size is 64x64 px.", nameof(value));
				var oldSize = ImageSize;
				_image?.Dispose();
				// A clone is stored, so the caller keeps its own image and the wrapper disposes
				// only its copy.
				_image = (Image)value?.Clone();
				var newSize = ImageSize;
				// Fires with the sizes before and after, using the 16x16 default on whichever side
				// has no image.
				ImageModified?.Invoke(this, oldSize, newSize);
			}
		}

		public delegate void ImageModifiedDelegate(GraphWrapper gw, Size oldSize, Size newSize);
	}
}
