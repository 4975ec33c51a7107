/*
 * A folder of graph sheets. It adds graphs with automatic naming and writes each child as a Graph
 * element. On load it rebuilds each child by creating the type named in its XML, passing the
 * measurement and a core unit to the constructor. Elements whose core unit or type cannot be
 * resolved are skipped, and the load carries on.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    [GuidAttribute("81C543BC-E33B-4089-8A9B-C15694A7E1E9")]
    public class GuiGraphs : GuiFolder
    {
        public GuiGraphs(GuiMeasurement measurement)
            : base(measurement, GuiResources.GuiGraphs_GuiGraphs_Sheets ?? "")
        {
            CreateGuiCommands();
        }

        public void AddGraph(GuiUnit graph)
        {
            AddChild(graph, GuiUnit.EnumAutoNameMode.Always);
        }

        /// <summary>
        /// Returns null when the child at that index is not a GuiGraph.
        /// </summary>
        public GuiGraph GraphAt(int index)
        {
            return Childs[index] as GuiGraph;
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            SaveChildsToXml(Childs, dest, "Graph");
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            XmlNodeList list = src.SelectNodes("Graph");
            if (list.Count < 1) return;
            foreach (XmlNode child in list)
            {
                CoreUnit core = GetCoreUnitForXML(child, version);
                if (core == null)
                    continue;

                // The created type must accept (GuiMeasurement, CoreUnit), as GuiGraph's
                // two-argument constructor does; the unit is added to the folder before it reads
                // its own XML.
                GuiUnit unit = TypeLib.CreateXmlType(child, new object[] { Measurement, core }) as GuiUnit;
                if (unit == null)
                    continue;

                AddChild(unit);
                unit.ReadFromXml(child, version);
            }
        }
        private void CreateGuiCommands()
        {
            // Kept as a property as well as in the list, so callers can reach the new-sheet
            // command directly.
            CommandNewGraph = new GuiCmdAddNewGraph(this);
            _Commands.Add(CommandNewGraph);
        }

        [Browsable(false)]
        public GuiCommand CommandNewGraph { get; private set; }
    }
}
