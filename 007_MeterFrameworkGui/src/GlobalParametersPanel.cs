using System.Windows.Forms;
using ValreNor.DockExtension;
using MeterFramework.Gui.Parameters;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Dock window of the cursor parameters: it hosts a ParametersPanel, whose boxes float out and
    /// dock back through the given DockManager (null: they dock only within this panel).
    /// </summary>
    public class GlobalParametersPanel : BuiltInPanel
    {
        private readonly ParametersPanel _parametersPanel;

        public GlobalParametersPanel(DockManager dockManager)
        {
            _parametersPanel = new ParametersPanel();
            _parametersPanel.Dock = DockStyle.Fill;
            _parametersPanel.DockManager = dockManager;
            Controls.Add(_parametersPanel);

            Text = GuiResources.GuiCmdMathParameters;
        }

        public ParametersPanel ParametersPanel
        {
            get { return _parametersPanel; }
        }
    }
}
