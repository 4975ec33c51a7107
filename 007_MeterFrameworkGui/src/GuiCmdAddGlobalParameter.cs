/*
 * Command that asks the connected parameters folder to add a new global parameter; it is enabled
 * only while its own flag is set and the connector reports a valid unit.
 */
using ValreNor;
using MeterFramework.Gui.Parameters;

namespace MeterFramework.Gui
{
    public class GuiCmdAddGlobalParameter : GuiCommand
    {
        private readonly GuiConnector<GuiParameters> _connector = new GuiConnector<GuiParameters>();

        public GuiCmdAddGlobalParameter(GuiUnit guiParameters)
        {
            FullName = GuiResources.GuiCmdAddGlobalParameter_AddParam;
            Description = GuiResources.GuiCmdAddGlobalParameter_AddParam;
            _connector.GuiUnit = guiParameters;
        }

        public override bool Enabled
        {
            // Checking IsValid here keeps DoExecute from running against an unusable Instance.
            get { return _Enabled && _connector.IsValid; }
            set { _Enabled = value; }
        }

        protected override void DoExecute()
        {
            // Add a new global parameter
            _connector.Instance.AddNewParameter();
        }
    }
}
