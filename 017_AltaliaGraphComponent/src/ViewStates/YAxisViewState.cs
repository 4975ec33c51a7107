/*
 * Extends the axis state with the graphs drawn on that axis. Restore finds the control's axis
 * through the first saved graph and puts every saved graph on it before restoring the axis
 * settings.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Altalia.GraphComponent.Graph.Axes;

namespace Altalia.GraphComponent.ViewStates
{
    public class YAxisViewState : AxisViewState
    {
        [XmlElement("Graph")]
        public List<GraphViewState> Graphs;

        internal YAxisViewState()
        {
        }

        public YAxisViewState(Axis axis, bool onlyVisible)
            : base(axis)
        {
            if (axis.Graphs.Count > 0)
            {
                Graphs = new List<GraphViewState>();
                foreach (var g in axis.Graphs)
                {
                    if (g.Visible || !onlyVisible)
                        Graphs.Add(new GraphViewState(g));
                }
            }
        }

        public void Restore(GraphControl graphctrl)
        {
            if (Graphs == null || Graphs.Count < 1)
                return;

            // The target axis is the one currently holding the first saved graph; if that graph is
            // not in the control, this axis and all its graphs are skipped, even when other saved
            // graphs exist.
            var w = graphctrl.Graphs.FirstOrDefault(gw => gw.Graph.FullName == Graphs[0].ID);
            if (w == null)
                return;

            var axis = w.Axis;
            foreach (var v in Graphs)
            {
                v.Restore(graphctrl, axis, graphctrl.Theme);
            }

            // Name, units, range and sort key are applied only after the graphs have been placed
            // on the axis.
            base.Restore(axis);
        }
    }
}
