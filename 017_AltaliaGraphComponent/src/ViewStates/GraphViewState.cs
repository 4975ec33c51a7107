/*
 * Records one graph's identity, colour, visibility and markers for XML. On restore it finds the
 * graph in a control by its full name and reapplies these settings on a given axis. The colour is
 * kept in a private field and reaches XML only through the ColorAsString attribute.
 */
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System;

namespace Altalia.GraphComponent.ViewStates
{
    public class GraphViewState
    {
        [XmlAttribute("id")]
        public string ID;

        /// <summary>
        /// Left out of the XML when true, which is also the field's initial value, so a missing
        /// attribute reads back as visible.
        /// </summary>
        [XmlAttribute("visible"), DefaultValue(true)]
        public bool Visible = true;

        private Color _color;

        public static Color DefaultColor = Color.Gray;

        [XmlElement("Marker")]
        public List<MarkerViewState> Markers;

        internal GraphViewState()
        {
        }

        public GraphViewState(Graph.GraphWrapper graph)
        {
            ID = graph.Graph.FullName;
            _color = graph.Color;
            Visible = graph.Visible;

            if (graph.Graph.Markers.Count > 0)
            {
                Markers = new List<MarkerViewState>();
                foreach (var m in graph.Graph.Markers)
                {
                    Markers.Add(new MarkerViewState(m));
                }
            }
        }

        [XmlAttribute("color")]
        public string ColorAsString
        {
            get
            {
                // System.Drawing returns a named colour's name, such as Red, and otherwise its
                // ARGB value in hex, such as ff336699.
                return _color.Name;
            }
            set
            {
                // A colour name is tried first and anything else is parsed as hex ARGB, so
                // "ff336699" gives alpha 255 with red 0x33, green 0x66 and blue 0x99; text that is
                // neither falls back to DefaultColor.
                _color = Color.FromName(value);
                if (!_color.IsKnownColor)
                {
                    int argb;
                    if (Int32.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out argb))
                    {
                        _color = Color.FromArgb(argb);
                    }
                    else
                    {
                        _color = DefaultColor;
                    }
                }
            }
        }

        public bool Valid
        {
            get
            {
                return !string.IsNullOrEmpty(ID);
            }
        }

        public void Restore(GraphControl graphctrl, Graph.Axes.Axis axis, Altalia.Themes.Theme theme)
        {
            string id = this.ID;
            var graph = graphctrl.Graphs.FirstOrDefault(g => (g.Graph?.FullName == id));

            // A saved graph with no match in the control is skipped without any change.
            if (graph == null)
                return;

            graph.Axis = axis;
            graph.Color = _color;
            graphctrl.ShowHideGraph(graph, Visible);
            // Existing markers are cleared first, so the graph ends up holding only the saved
            // markers, each rebuilt with the given theme.
            graph.ClearMarkers();
            if (Markers != null && Markers.Count > 0)
            {
                foreach (var m in Markers)
                {
                    graph.Graph.Markers.Add(m.Restore(theme));
                }
            }
        }
    }
}
