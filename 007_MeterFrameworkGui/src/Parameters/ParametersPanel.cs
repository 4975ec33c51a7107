/*
 * Hosts parameter boxes as fixed-size floating wrappers in a docking container registered with a
 * DockManager; the context menu switches flow between horizontal and vertical.
 */
using System;
using System.Windows.Forms;
using ValreNor;

namespace MeterFramework.Gui.Parameters
{
    public partial class ParametersPanel : UserControl
    {
        public ParametersPanel()
        {
            InitializeComponent();

            // Goes through the Theme setter with a cloned default theme, so the back colour is
            // applied at once.
            Theme = DefaultTheme;
        }
        public ValreNor.DockExtension.IFloaty InsertParameterBox(IParameterBox box)
        {
            var floaty = new ValreNor.DockExtension.Floaty(DockManager, _panel.DockingInterface, box.Control,
                box.Grip);
            floaty.FixedSize = true;
            return floaty;
        }

        public ValreNor.DockExtension.DockManager DockManager
        {
            get { return _dockManager; }
            set
            {
                // The old manager unregisters the container before the new one registers it, so it
                // is never held by two.
                if (_dockManager == value) return;

                if (_dockManager != null)
                {
                    _dockManager.UnRegister(_panel.DockingInterface);
                    _dockManager = null;
                }

                _dockManager = value;

                if (_dockManager != null)
                {
                    _dockManager.Register(_panel.DockingInterface);
                }
            }
		}

        private void _MenuItemHorizontal_Click(object sender, EventArgs e)
        {
            _panel.FlowDirection = FlowDirection.LeftToRight;
        }

        private void _MenuItemVertical_Click(object sender, EventArgs e)
        {
            _panel.FlowDirection = FlowDirection.TopDown;
        }

        private void _MenuItemSortByType_Click(object sender, EventArgs e)
        {

        }

        private void _MenuItemSortBySource_Click(object sender, EventArgs e)
        {

        }
    }
}
