/*
 * Shows a Windows Forms tree of every generator known to the device manager, with its channels as
 * checkable child nodes. The checks are written to Channel.Enabled only when OK is pressed, and
 * Cancel leaves the channels untouched. A generator node starts checked when any of its channels
 * is enabled. The AfterCheck handler keeps parent and child checks consistent. Setting Checked in
 * code raises AfterCheck again, so its changes cascade through the same handler.
 */
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Altalia.Generator.Device;
using TreeView = System.Windows.Forms.TreeView;


namespace Altalia.Generator.Views
{
    /// <summary>
    ///     Логика взаимодействия для DeviceSelectDialog.xaml
    /// </summary>
    public partial class DeviceSelectDialog : Window
    {
        public DeviceSelectDialog()
        {
            this.InitializeComponent();

            Owner = System.Windows.Application.Current.MainWindow;
            FillDeviceTree();
            TreeView.AfterCheck += TreeView_OnAfterCheck;
        }

        /// <summary>
        /// Only nodes tagged with a Channel are affected, and generator nodes are ignored.
        /// </summary>
        private void EnableItem(TreeNode node, bool enable)
        {
            if (node.Tag is Channel ch) ch.Enabled = enable;
        }

        private void FillDeviceTree()
        {
            foreach (Device.Generator generator in App.CurrentApp.DeviceManager.Generators)
            {
                TreeNode genNode = new TreeNode
                {
                    Tag = generator,
                    Text = generator.FullName
                };

                bool genEnable = false;

                foreach (Channel ch in generator.Channels)
                {
                    TreeNode chNode = new TreeNode {Checked = ch.Enabled, Text = ch.Name, Tag = ch};

                    genNode.Nodes.Add(chNode);

                    genEnable |= ch.Enabled;
                }
                genNode.Checked = genEnable;
                TreeView.Nodes.Add(genNode);
            }
            TreeView.ExpandAll();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (TreeNode genNode in TreeView.Nodes)
            {
                //Сначала активируем все включенные каналы
                foreach (TreeNode chNode in genNode.Nodes)
                {
                    if (chNode.Checked)
                    {
                        EnableItem(chNode, true);
                    }
                }
                //Затем деактивируем все отключенные
                //Для случая, когда select all - нужен порядок
                //сначала включить, затем выключить, иначе остаётся 1 включенный канал
                //его невозможно выключить при следующем запуске
                foreach (TreeNode chNode in genNode.Nodes)
                {
                    if (chNode.Checked == false)
                    {
                        EnableItem(chNode, false);
                    }
                }
            }
            // Setting DialogResult to true makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }

        private void TreeView_OnAfterCheck(object sender, TreeViewEventArgs e)
        {
            // For a generator node, checking it while no child is checked checks all its channels,
            // and unchecking it unchecks every child.
            if (e.Node.Parent==null)
            {
                if (e.Node.Checked)
                {
                    var anyIsChecked = e.Node.Nodes.OfType<TreeNode>().Any(node => node.Checked);
                    if (!anyIsChecked)
                    {
                        foreach (TreeNode childNode in e.Node.Nodes)
                        {
                            if(childNode.Tag is Channel) childNode.Checked = true;
                        }
                    }
                }
                else
                {
                    foreach (var childNode in e.Node.Nodes)
                    {
                        ((TreeNode) childNode).Checked = false;
                    }
                }
            }
            else
            {
                // A channel node changes its parent only when it is the only checked child or the
                // last one unchecked. For example, checking one channel under an unchecked
                // generator with no other checked channels checks the generator. The parent's own
                // AfterCheck then sees a checked child and leaves the other children alone.
                var enableNode = e.Node.Parent.Nodes.Cast<TreeNode>().Any(node => node!=e.Node && node.Checked); 
                if(!enableNode && e.Node.Parent.Checked != e.Node.Checked) 
                    e.Node.Parent.Checked = e.Node.Checked;
            }
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // False tells the caller that no channel state was changed.
            DialogResult = false;
            Close();
        }
    }
}
