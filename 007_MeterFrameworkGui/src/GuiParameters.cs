/*
 * Folder of global parameters for a measurement, tied to a dockable window whose panel holds one
 * box per parameter. Adding a parameter puts its box into the panel, shows the window, links the
 * parameter to the parent graph and opens its settings dialog. Saved Parameter nodes are rebuilt
 * as children on load, and BindAfter then links each GuiParameter child to the graph and inserts
 * its box.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Gui.Parameters;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    [Guid("321D3ED0-87AC-42CF-B188-C7A2DE77BB5D")]
    public class GuiParameters : GuiFolder
    {
        #region Constructors
        
        /// <summary>
        /// Window that hosts the ParametersPanel; ShowBuiltInPanel shows or docks it.
        /// </summary>
        private readonly GlobalParametersPanel _parametersPanel;
        
        /// <summary>
        /// Host used only on the first show; when it is null, the plain Show() path runs instead.
        /// </summary>
        private readonly DockPanel _dockPanel;

        public GuiParameters(GuiMeasurement measurement, GlobalParametersPanel paramPanel, DockPanel dockPanel)
            : base(measurement, GuiResources.GuiCmdMathParameters)
        {
            this._parametersPanel = paramPanel;
            this._dockPanel = dockPanel;
            CreateGuiCommands();
        }
        #endregion

        #region Add parameter

        public void AddNewParameter()
        {
            GuiParameter param = new GuiParameter(Measurement);
            AddParameter(param);
        }

        public void AddParameter(GuiParameter param)
        {
            AddChild(param, EnumAutoNameMode.Always);
            ParametersPanel.InsertParameterBox(param.ParameterBox);
            ShowBuiltInPanel(DockState.DockRight);
            // LinkedGraph is the parent cast to GuiGraph, so this is null when the folder does not
            // sit under a graph.
            param.LinkedGraph = this.LinkedGraph;
            param.ShowSettingsDlg();
        }
        #endregion

        #region XML serialization

        public override void WriteToXml(System.Xml.XmlNode dest)
        {
            base.WriteToXml(dest);
            SaveChildsToXml(Childs, dest, "Parameter");
        }

        public override void ReadFromXml(System.Xml.XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            // Parameters
            System.Xml.XmlNodeList childNodes = src.SelectNodes("Parameter");
            if (childNodes.Count < 1) return;

            foreach (System.Xml.XmlNode childNode in childNodes)
            {
                CoreUnit coreUnit = GetCoreUnitForXML(childNode, version);
                if (coreUnit != null)
                {
                    // The type is taken from the node and built with the measurement and core unit
                    // as constructor arguments; nodes whose core unit or GUI object cannot be made
                    // are skipped.
                    GuiUnit guiUnit = TypeLib.CreateXmlType(childNode, new object[] { Measurement, coreUnit }) as GuiUnit;
                    if (guiUnit != null)
                    {
                        // The child is added before it reads its own settings, so it reads them as
                        // a member of this folder.
                        AddChild(guiUnit);
                        guiUnit.ReadFromXml(childNode, version);
                    }
                }
            }
        }

        #endregion

        private void CreateGuiCommands()
        {
            _Commands.Add(new GuiCmdAddGlobalParameter(this));
            _Commands.Add(new GuiCmdShowGlobalParametersPanel(this));
        }

        [System.ComponentModel.Browsable(false)]
        public ParametersPanel ParametersPanel
        {
            get { return this._parametersPanel.ParametersPanel; }
        }

        public override void ShowBuiltInPanel(DockState initDockState)
        {
            // Parameters
            if (this._parametersPanel.DockPanel == null && _dockPanel != null)
            {
                // The first show attaches the window to the host docked right; later calls only
                // show it again.
                _parametersPanel.Show(_dockPanel, DockState.DockRight);
            }
            else
            {
                _parametersPanel.Show();
            }
        }

        protected override void ApplyThemeInner(BrireDex.Theme.ThemeV3 theme)
        {
            base.ApplyThemeInner(theme);

            _parametersPanel.ParametersPanel.Theme = theme.NodeByPath<BrireDex.Theme.ThemeV3>("ParametersPanel");
        }

        [System.ComponentModel.Browsable(false)]
        public GuiGraph LinkedGraph
        {
            get { return this.Parent as GuiGraph; }
        }

        protected override void BindAfter()
        {
            foreach (var gp in this.Childs.OfType<GuiParameter>())
            {
                gp.LinkedGraph = LinkedGraph;
                ParametersPanel.InsertParameterBox(gp.ParameterBox);
            }
        }
    }
}
