/*
 * Code-behind for a text display of device information; it shows a localized "not selected"
 * message in place of null.
 */
using System.Windows.Controls;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Controls
{
    /// <summary>
    /// Interaction logic for DeviceInfoControl.xaml
    /// </summary>
    public partial class DeviceInfoControl
    {
        public DeviceInfoControl()
        {
            InitializeComponent();
        }
        public string Text
        {
            get => TextBlock.Text;
            // Null is replaced on set, so the getter then returns the placeholder text rather than
            // null.
            set => TextBlock.Text = value ?? Properties.Resources.DeviceInfoControl_NotSelected;
        }
    }
}
