/*
 * Captures the state of a whole graph control as one XML document and applies it back. The
 * constructor gathers the markers mode, the sight point, the X-axis measure tools, the X axis and
 * the Y axes with their graphs into nested view-state objects. Restore replays them onto a control
 * in a fixed order. The Serialize and Deserialize methods convert the object to and from XML text
 * or files with XmlSerializer. Lists stay null when the control has nothing to record, and Restore
 * checks for that before use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.IO;

namespace Altalia.GraphComponent.ViewStates
{
    [XmlRoot("GraphControlViewState")]
    public class GraphControlViewState
    {
        [XmlAttribute("version")]
        public string Version;

        /// <summary>
        /// XmlSerializer leaves this element out when the mode equals the declared default.
        /// </summary>
        [System.ComponentModel.DefaultValue(GraphControl.MarkersModeEnum.ForbidManipulate_HideMarkers)]
        public GraphControl.MarkersModeEnum MarkersMode;

        public SightPointViewState SightPoint;

        [XmlArrayItem("MeasureTool")]
        public List<MeasureToolViewState> MeasureTools;

        public AxisViewState XAxis;

        [XmlArrayItem("YAxis")]
        public List<YAxisViewState> YAxes;

        internal GraphControlViewState()
        {
        }

        /// <summary>
        /// Passing false for onlyVisible also records hidden Y axes and hidden graphs.
        /// </summary>
        public GraphControlViewState(GraphControl graph, bool onlyVisible = true)
        {
            Version = "2.0";
            MarkersMode = graph.MarkersMode;
            SightPoint = new SightPointViewState(graph);

            //Write measure tools
            if (graph.XAxis.MeasTools.Count > 0)
            {
                // Left null when there are no tools, so no MeasureTools element is written.
                MeasureTools = new List<MeasureToolViewState>();
                foreach (Graph.Axes.MeasTools.AxisMeasureTool measureTool in graph.XAxis.MeasTools)
                {
                    MeasureTools.Add(new MeasureToolViewState(measureTool));
                }
            }

            //Write X axis parameters
            XAxis = new AxisViewState(graph.XAxis);

            //Write Y axis parameters and its graphs
            if (graph.Axes.Count > 0)
            {
                // The list is created whenever the control has axes, so it can end up empty when
                // every axis is hidden and onlyVisible is true.
                YAxes = new List<YAxisViewState>();
                foreach (var axis in graph.Axes)
                {
                    if (axis.Visible || !onlyVisible)
                    {
                        YAxes.Add(new YAxisViewState(axis, onlyVisible));
                    }
                }
            }
        }

        public bool Valid
        {
            get
            {
                return true;
            }
        }

        public void Restore(GraphControl graphctrl)
        {
            if (SightPoint != null)
                SightPoint.Restore(graphctrl);

            // Every existing measure tool is first emptied and collapsed, so tools without a saved
            // counterpart end up cleared.
            foreach (Graph.Axes.MeasTools.AxisMeasureTool measTool in graphctrl.XAxis.MeasTools)
            {
                measTool.RemoveAllCursors();
                measTool.Collapsed = true;
            }
            if (MeasureTools != null && MeasureTools.Count > 0)
            {
                // Saved tools are matched to the control's tools by position: with 3 saved and 2
                // present, only the first 2 are restored and the third is dropped.
                int count = Math.Min(graphctrl.XAxis.MeasTools.Count, MeasureTools.Count);
                for (int i = 0; i < count; i++)
                {
                    MeasureTools[i].Restore(graphctrl.XAxis.MeasTools[i]);
                }
            }

            // All graphs are hidden before the Y axes are restored, so only graphs named in the
            // saved state are shown again, each with its saved visibility.
            foreach (var graph in graphctrl.Graphs)
            {
                graphctrl.ShowHideGraph(graph, false);
            }
            if (YAxes != null)
            {
                foreach (var axis in YAxes)
                {
                    axis.Restore(graphctrl);
                }
            }
            if (XAxis != null)
                XAxis.Restore(graphctrl.XAxis);
            graphctrl.MarkersMode = MarkersMode;
        }

        /// <summary>
        /// Writes indented XML into a string; by default the XML declaration is left out and the
        /// encoding falls back to UTF-8.
        /// </summary>
        public string Serialize(bool omitXmlDeclaration = true, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;

            XmlSerializer serializer = new XmlSerializer(typeof(GraphControlViewState));
            System.Xml.XmlWriterSettings writersettings = new System.Xml.XmlWriterSettings()
            {
                OmitXmlDeclaration = omitXmlDeclaration,
                Indent = true,
                Encoding = encoding
            };
            StringBuilder result = new StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(result, writersettings))
            {
                serializer.Serialize(writer, this);
            }
            return result.ToString();
        }

        public void Serialize(string file, bool omitXmlDeclaration = true, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;

            XmlSerializer serializer = new XmlSerializer(typeof(GraphControlViewState));

            // FileMode.Create replaces any existing file at this path.
            using (FileStream fsout = new FileStream(file, FileMode.Create))
            {
                System.Xml.XmlWriterSettings writersettings = new System.Xml.XmlWriterSettings()
                {
                    OmitXmlDeclaration = omitXmlDeclaration,
                    Indent = true,
                    Encoding = encoding
                };
                using (var writer = System.Xml.XmlWriter.Create(fsout, writersettings))
                {
                    serializer.Serialize(writer, this);
                }
            }
        }

        public static GraphControlViewState DeserializeFromString(string graphContent)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GraphControlViewState));
            using (StringReader srin = new StringReader(graphContent))
            {
                // Text that is not valid XML for this type makes Deserialize throw an
                // InvalidOperationException.
                return (GraphControlViewState)deserializer.Deserialize(srin);
            }
        }

        public static GraphControlViewState DeserializeFromFile(string file)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GraphControlViewState));
            // The file is opened read-only and shared for reading, so other readers can keep it
            // open at the same time.
            using (FileStream fsin = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = System.Xml.XmlReader.Create(fsin))
                {
                    return (GraphControlViewState)deserializer.Deserialize(reader);
                }
            }
        }
    }
}
