/*
 * Groups graphs, keyed by their unique IDs, under a named filter whose ShowGraphs switch hides or
 * reveals all of them at once. Hiding works by adding one mark to each member's FilteredMarksCnt,
 * and a graph is visible only while that count is zero. So a graph hidden by several filters stays
 * hidden until every one of them shows it again. Adding or removing a graph while the filter is
 * hidden applies or releases that one mark. Changes of effective visibility are reported through
 * OnGraphShown with the affected graphs and the new state.
 */
using System;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Graph
{
	/// <summary>
	/// Filter over graphs.
	/// </summary>
	public class GraphFilter
	{
		private string _name;
		private string _description;
		private int _index;

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		public int Index
		{
			get { return _index; }
			internal set { _index = value; }
		}

		public IList<GraphWrapper> Graphs
		{
			get { return _graphs.Values; }
		}
		/// <summary>
		/// Keyed by GraphWrapper.UniqueID, so Graphs lists members in ID order and each graph can
		/// be a member only once.
		/// </summary>
		private SortedList<int, GraphWrapper> _graphs = new SortedList<int, GraphWrapper>(100);

		private bool _showGraphs = true;

		public delegate void GraphsShownDelegate(List<GraphWrapper> visibilityChangedList, bool visible);
		public event GraphsShownDelegate OnGraphShown;

		public GraphFilter(string name, string description, int index)
		{
			_name = name;
			_index = index;
			_description = description ?? "";
		}

		public bool ShowGraphs
		{
			get { return _showGraphs; }
			set
			{
				// Assigning the current value returns here, so a filter never applies or releases
				// a second mark on its members.
				if (_showGraphs == value) return;
				_showGraphs = value;
				var visibilityChangedList = new List<GraphWrapper>(_graphs.Count);
				if (value)
				{
					// Showing releases one mark per graph, and the graphs visible after the
					// decrement are reported as shown.
					foreach (GraphWrapper gw in _graphs.Values)
					{
						// dec unshow graphs cnt
						// ReSharper disable once UnusedVariable
						int fmc = gw.FilteredMarksCnt;
						gw.FilteredMarksCnt--;
						if (gw.Visible)
							visibilityChangedList.Add(gw);
					}
				}
				else
				{
					foreach (GraphWrapper gw in _graphs.Values)
					{
						// Visibility is sampled before the increment, so only graphs that were on
						// screen are reported as hidden.
						bool oldVis = gw.Visible;
						gw.FilteredMarksCnt++;
						// inc unshow graphs cnt
						if (oldVis)
							visibilityChangedList.Add(gw);
					}
				}
				// The event fires once per switch with the whole batch, and not at all when no
				// graph changed.
				if (OnGraphShown != null && visibilityChangedList.Count > 0)
					OnGraphShown(visibilityChangedList, value);
			}
		}

		public void AddGraph(GraphWrapper graph)
		{
			// A duplicate ID returns here, so no second mark is applied to the same graph.
			if (_graphs.TryGetValue(graph.UniqueID, out var _))
				return;
			_graphs.Add(graph.UniqueID, graph);

			// While the filter is shown, membership alone changes nothing. While it is hidden, the
			// new graph gets this filter's mark at once.
			if (_showGraphs) return;
			// ReSharper disable once UnusedVariable
			int fmc = graph.FilteredMarksCnt;
			bool oldVis = false;
			if (graph.Visible) oldVis = true;
			graph.FilteredMarksCnt++;
			// inc unshow graphs cnt
			if (oldVis && OnGraphShown != null)
			{
				var visibilityChangedList = new List<GraphWrapper> { graph };
				OnGraphShown(visibilityChangedList, false);
			}
		}

		public void AddGraph(List<GraphWrapper> graphs)
		{
			foreach (GraphWrapper g in graphs)
				AddGraph(g);
		}

		public void RemoveGraph(GraphWrapper graph)
		{
			int idx = _graphs.IndexOfKey(graph.UniqueID);
			// Unknown graphs return here, so removing a graph twice does not release its mark
			// twice.
			if (idx == -1)
				return;

			_graphs.RemoveAt(idx);

			// Only a hidden filter holds a mark on its members, so only then is the mark released
			// and a reappearing graph reported.
			if (_showGraphs) return;

			graph.FilteredMarksCnt--;
			if (graph.Visible && OnGraphShown != null)
			{
				var visibilityChangedList = new List<GraphWrapper> { graph };
				OnGraphShown(visibilityChangedList, true);
			}
		}

		public void RemoveGraph(List<GraphWrapper> graphs)
		{
			// Runs the same per-graph steps as the single overload, but reports every reappearing
			// graph in one OnGraphShown call.
			var visibilityChangedList = new List<GraphWrapper>(graphs.Count);
			foreach (var gr in graphs)
			{
				int idx = _graphs.IndexOfKey(gr.UniqueID);
				if (idx != -1)
				{
					_graphs.RemoveAt(idx);
					if (!_showGraphs)
					{
						gr.FilteredMarksCnt--;
						if (gr.Visible && OnGraphShown != null)
							visibilityChangedList.Add(gr);
					}
				}
			}
			if (OnGraphShown != null && visibilityChangedList.Count > 0)
				OnGraphShown(visibilityChangedList, true);
		}

		public void Destroy()
		{
			// Showing first releases this filter's marks; clearing alone would leave the members
			// hidden for good.
			if (!_showGraphs)
				ShowGraphs = true;
			_graphs.Clear();
		}
	}
}
