/*
 * Saves whether a measure tool is collapsed and the positions of its cursors, and replays them
 * onto a tool.
 */
using System.Xml.Serialization;
using System.Linq;
using Altalia.GraphComponent.Graph.Axes.MeasTools;

namespace Altalia.GraphComponent.ViewStates
{
    public class MeasureToolViewState
    {
        [XmlAttribute("collapsed")]
        public bool Collapsed;

        /// <summary>
        /// Each cursor position becomes its own Cursor element; the array stays null when the tool
        /// had no cursors.
        /// </summary>
        [XmlElement("Cursor")]
        public double[] Cursors;

        internal MeasureToolViewState()
        {
        }

        public MeasureToolViewState(AxisMeasureTool tool)
        {
            Collapsed = tool.Collapsed;
            if (tool.Cursors.Count > 0)
            {
                Cursors = tool.Cursors.ToArray();
            }
        }

        public bool Valid
        {
            get
            {
                return true;
            }
        }

        public void Restore(AxisMeasureTool tool)
        {
            // Cursors already on the tool are removed first, so the saved list replaces them
            // instead of adding to them; they are re-added in saved order.
            tool.RemoveAllCursors();
            if (Cursors != null)
            {
                for (int i = 0; i < Cursors.Length; i++)
                {
                    tool.AddCursor(Cursors[i]);
                }
            }
            tool.Collapsed = Collapsed;
        }
    }
}
