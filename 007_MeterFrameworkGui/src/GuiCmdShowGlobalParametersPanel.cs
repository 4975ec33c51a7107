/*
 * Command that brings up the global parameters panel through the GuiParameters it was given; it is
 * enabled only while its own flag is set and that object is not null.
 */
using MeterFramework.Gui.Parameters;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    public class GuiCmdShowGlobalParametersPanel : GuiCommand
    {
        private readonly GuiParameters _guiParameters;
        
        public GuiCmdShowGlobalParametersPanel(GuiParameters guiParameters)
        {
            this.FullName = GuiResources.GuiCmdShowGlobalParametersPanel_ShowParamPanel;
            this.Description = GuiResources.GuiCmdShowGlobalParametersPanel_ShowParamPanel;
            _guiParameters = guiParameters;
        }

        public override bool Enabled
        {
            get { return _Enabled && _guiParameters != null; }
            set { _Enabled = value; }
        }

        protected override void DoExecute()
        { 
            // The GuiParameters override does not read this argument and docks right on a first
            // show.
            _guiParameters.ShowBuiltInPanel(DockState.DockRight);
        }
    }
}
