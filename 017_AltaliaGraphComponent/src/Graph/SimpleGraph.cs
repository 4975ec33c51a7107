/*
 * Holds one graph's identity and display state: trimmed name, group and units, a sort key fixed at
 * construction, a visibility flag, markers and the plotter that draws it. Assigning a plotter
 * disposes the previous one unless it is the shared Plotter.Empty. Plotter.Empty also takes the
 * place of any null assigned, so the property holds null only after Dispose. The copy constructor
 * calls Clone on the template's plotter and on each of its markers.
 */
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Graph.SightPoint;
using Altalia.Globalization;
using Altalia.Menu;
using Altalia.Themes;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Altalia.GraphComponent.Graph
{
	public class SimpleGraph : IDisposable
	{ // Graph + Markers Transition
		private string _group = "";
		private string _name = "";
		private string _units = "";
		public string Description = "";
		public object Tag;

		public List<Marker.Marker> Markers = new List<Marker.Marker>();
		public bool Visible = true;//graph visible

		private IPlotter _plotter;
		/// <summary>
		/// Set once in the constructors: from FullName, from an explicit key, or copied from a
		/// template.
		/// </summary>
		public readonly string SortKey;

		public SimpleGraph(string name, string units) : this(null, name, units)
		{ }

		public SimpleGraph(IPlotter plotter, string name, string units)
		{
			_InitializeLocalizations();
			Plotter = plotter;
			_name = name;
			_units = units;
			// Group is still empty at this point, so FullName, and thus the sort key, is built
			// from the name alone.
			SortKey = MenuBuilder.GetSortName(FullName);
		}

		public SimpleGraph(IPlotter plotter, string name, string units, string sortKey)
		{
			_InitializeLocalizations();
			Plotter = plotter;
			_name = name;
			_units = units;
			SortKey = MenuBuilder.GetSortName(sortKey);
		}

		public SimpleGraph(SimpleGraph template)
		{
			Tag = template.Tag;
			Plotter = template._plotter.Clone();
			_name = template._name;
			_units = template._units;
			Group = template.Group;
			SortKey = template.SortKey;
			Description = template.Description;
			Visible = template.Visible;

			foreach (var m in template.Markers)
				Markers.Add((Marker.Marker)m.Clone());
		}

		public IPlotter Plotter
		{
			get { return _plotter; }
			set
			{
				// Plotter.Empty is shared by all graphs, so it is never disposed here.
				if (_plotter != null && _plotter != global::Altalia.GraphComponent.Graph.Plotter.Plotter.Empty)
					_plotter.Dispose();
				if (value == null)
				{
					_plotter = global::Altalia.GraphComponent.Graph.Plotter.Plotter.Empty;
					return;
				}
				_plotter = value;
			}
		}

		public string Group
		{
			get { return _group; }
			set
			{
				char[] split = new char[] { ' ', '/' };
				// Leading and trailing spaces and slashes are stripped; e.g. " /Sensors/ " becomes
				// "Sensors", so FullName gets no doubled separator.
				_group = value.Trim(split);
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				_name = (value ?? "").Trim();
			}
		}
		public string FullName
		{
			get
			{
				// E.g. group Sensors and name Temp give "Sensors/Temp".
				if (_group.Length > 0)
					return _group + '/' + _name;
				return _name;
			}
		}

		public string Units
		{
			get { return _units; }
			set { _units = (value ?? "").Trim(); }
		}
		public void ClearMarkers()
		{
			Markers.Clear();

		}
		[Obsolete("Assign color to plotter directly (it allows assigning ThemeColor)", true)]
		public Color Color
		{
			get { return _plotter.Color; }
			set { _plotter.Color = value; }
		}
		internal ThemePen ThemePen => _plotter.ThemePen;
		internal BrushDescr ThemePenToBrush => _plotter.ThemePenToBrush;

		public override string ToString()
		{
			// An empty name is replaced by the localized default name, and units, when set, follow
			// it after a comma.
			string name = string.IsNullOrEmpty(_name) ? localiz_DefName.GetTranslation() : _name;
			if (string.IsNullOrEmpty(_units))
				return name;
			return string.Format("{0}, {1}", name, _units);
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (_plotter != null && _plotter != global::Altalia.GraphComponent.Graph.Plotter.Plotter.Empty)
				_plotter.Dispose();
			// After this the plotter is null, so ThemePen and ThemePenToBrush, which read through
			// it, can no longer be used.
			_plotter = null;

			ClearMarkers();
		}
		#endregion
		private static LocalizSentence localiz_DefName;
		private static void _InitializeLocalizations()
		{
			// Locking on LocalizationMan.Inst means the shared default-name sentence is created
			// once, even when graphs are built on several threads.
			lock (LocalizationMan.Inst)
			{
				if (localiz_DefName != null) return;
				localiz_DefName = new("en", "Graph", "ru", "График", "de", "Graph");
			}
		}
	}
}
