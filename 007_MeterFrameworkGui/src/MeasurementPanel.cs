/*
 * Shows the GuiUnit hierarchy of the measurement held by the connector as a dockable tree, and
 * turns tree gestures, menus and toolbar buttons into GuiCommand executions. DisplayMeasurement
 * rebuilds the whole model and the toolbar drop-downs whenever the connection changes.
 * Connector_OnGuiUnitChanged patches single nodes on the UI thread as units are added, removed,
 * changed or selected. Each model node is a GuiUnitNode wrapping its unit, so lookups run both
 * ways: from a view node's Tag to its unit, or by depth-first search from a unit to its node.
 * Drag-and-drop links units to each other, and the colors and font come from a ThemeV3.
 */
using System;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using ValreNor;
using BrireDex.Theme;
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Aga.Controls.Tree.NodeControls;
using Aga.Controls.Tree;

namespace MeterFramework.Gui
{
    public class MeasurementPanel : WeifenLuo.WinFormsUI.Docking.DockContent
    {

        /// <summary>
        /// Seconds a collapsed node must stay under the drag cursor before DragOver expands it; a
        /// node first hovered at 0.0 s opens on the first DragOver after 0.75 s.
        /// </summary>
        private const double AutoExpandDelay = 0.75; //Автоматическое раскрытие (сек)
        /// <summary>
        /// Collapsed node the drag cursor is resting on; ItemDrag and DragEnter reset it, so the
        /// timing restarts for each drag.
        /// </summary>
        private Aga.Controls.Tree.TreeNodeAdv _TreeNodeToExpand = null;
        /// <summary>
        /// Moment _TreeNodeToExpand was last set, compared against AutoExpandDelay in DragOver.
        /// </summary>
        private DateTime _EnterTreeNodeDate = new DateTime();
        private ThemeV3 _Theme;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the measurement being shown; its IsValid decides whether the tree and the toolbar
        /// are filled or emptied.
        /// </summary>
        private GuiConnector<GuiMeasurement> _Connector = new GuiConnector<GuiMeasurement>();
        private ContextMenuStrip _ContextMenu;
        private ToolStripMenuItem toolStripMenuItem1;
        /// <summary>
        /// Model bound to _TreeView; DisplayMeasurement clears and refills its top-level nodes.
        /// </summary>
        private TreeModel _TreeModel = new TreeModel();

        public MeasurementPanel()
            : base()
        {
            // Designer controls must exist before the toolbar, tree and buttons are touched below.
            InitializeComponent();

            Icon = DefaultIcon;
            // The toolbar is shown only in the Standart view.
            VisibleOfToolbar = GuiView.View == EnumGuiView.Standart;

            // The tree is filled before the connector events are hooked. With no valid connector
            // it stays empty and the buttons are disabled.
            DisplayMeasurement();
            _Connector.AfterConnectionChanged += Connector_OnConnectionChanged;
            _Connector.OnGuiUnitChanged += Connector_OnGuiUnitChanged;

            _TreeView.Model = _TreeModel;

            // DefaultTheme returns a Clone, so this panel never holds the shared static default
            // itself.
            InitTheme(DefaultTheme);
        }



        /// <summary>
        /// Connection changes on this connector reach DisplayMeasurement through the handler hooked
        /// in the constructor.
        /// </summary>
        public GuiConnector<GuiMeasurement> Connector
        {
            get { return _Connector; }
        }

        /// <summary>
        /// Full rebuild: with a valid connector it adds the root unit with its whole subtree, then
        /// refills three drop-downs from the commands of the Sources, Mathematics and Signals
        /// units.
        /// </summary>
        private void DisplayMeasurement()
        {
            ClearTreeView();

            if (_Connector.IsValid)
            {
                // bTree true nests every child under its parent's node.
                AddGuiUnit(_Connector.GuiUnit, _TreeModel.Nodes, true);
                PrepareContextMenu(_Connector.Instance.Sources, _BtnAddSource.DropDownItems);
                PrepareContextMenu(_Connector.Instance.Mathematics, _BtnAddMath.DropDownItems);
                PrepareContextMenu(_Connector.Instance.Signals, _BtnImportSignal.DropDownItems);

                _BtnAddGraph.Enabled = true;
                _BtnAddMath.Enabled = true;
                _BtnAddSource.Enabled = true;
                _BtnImportSignal.Enabled = true;
            }
            else
            {
                // Without a connector the previous measurement's commands are removed so they can
                // no longer be clicked.
                _BtnAddSource.DropDownItems.Clear();
                _BtnAddMath.DropDownItems.Clear();
                _BtnImportSignal.DropDownItems.Clear();

                _BtnAddGraph.Enabled = false;
                _BtnAddMath.Enabled = false;
                _BtnAddSource.Enabled = false;
                _BtnImportSignal.Enabled = false;
            }

            _TreeView.ExpandAll();
        }

        protected void Connector_OnConnectionChanged(object sender)
        {
            DisplayMeasurement();
        }

        /// <summary>
        /// Null when there is no valid connector, nothing is selected, or the selected node does
        /// not wrap a GuiUnitNode.
        /// </summary>
        public GuiUnit SelectedGuiUnit
        {
            get
            {
                if (!_Connector.IsValid)
                    return null; ;

                return TreeNodeToGuiUnit(_TreeView.SelectedNode);
            }
        }

        /// <summary>
        /// Unselected nodes, or any node when no selection highlight is drawn, use the theme's
        /// ForeColor; a highlighted selected node keeps the color the tree chose.
        /// </summary>
        private void _NodeTextBox_DrawText(object sender, DrawEventArgs e)
        {
            if (!e.Node.IsSelected || e.Context.DrawSelection == DrawSelectionMode.None)
                e.TextColor = _TreeView.ForeColor;
        }

        private void _TreeView_SelectionChanged(object sender, EventArgs e)
        {
            if (!_Connector.IsValid)
                return;

            // Pushes the tree's selection into the measurement; Connector_OnGuiUnitChanged handles
            // the opposite direction on a Selected message.
            _Connector.Instance.SelectedGuiUnit = SelectedGuiUnit;
        }

        private void ClearTreeView()
        {
            _TreeModel.Nodes.Clear();
        }

        /// <summary>
        /// Wraps a unit and its descendants in GuiUnitNodes. A ChildNumber inside the collection's
        /// range inserts at that index, otherwise the node is appended: in a collection of 3,
        /// ChildNumber 1 becomes the second item, while 5 or -1 goes last. With bTree false the
        /// unit's direct children land in the same collection, but the recursive call passes true,
        /// so grandchildren are still nested under them.
        /// </summary>
        private void AddGuiUnit(GuiUnit guiUnit, Collection<Node> nodeCollection, bool bTree)
        {
            GuiUnitNode treeNode = new GuiUnitNode(guiUnit);

            if (guiUnit.ChildNumber >= 0 && guiUnit.ChildNumber < nodeCollection.Count)
                nodeCollection.Insert(guiUnit.ChildNumber, treeNode);
            else
                nodeCollection.Add(treeNode);

            var childCollection = bTree ? treeNode.Nodes : nodeCollection;

            foreach (GuiUnit subUnit in guiUnit.Childs)
                AddGuiUnit(subUnit, childCollection, true);
        }

        /// <summary>
        /// Applies one change to the existing model instead of rebuilding the tree.
        /// </summary>
        protected void Connector_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // The measurement thread reports its devices' changes too; the tree changes on its own thread.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Connector_OnGuiUnitChanged(sender, msg)));
                return;
            }
            if (msg.Value == EnumGuiUnitChangeType.Added)
            {
                // The new unit goes under its parent's node; if the parent is not in the model the
                // message is ignored.
                Node parentNode = GuiUnitToNode(msg.SourceUnit.Parent);
                if (parentNode == null)
                    return;

                AddGuiUnit(msg.SourceUnit, parentNode.Nodes, true);
            }
            else if (msg.Value == EnumGuiUnitChangeType.BeforeRemove)
            {
                var tree = GuiUnitToNode(msg.SourceUnit);
                if (tree == null)
                    return;
                // Chooses what to select after removal: the previous node of the current
                // selection, else its parent. It is applied only if removing the node left nothing
                // selected.
                TreeNodeAdv selectedNode = null;

                if (_TreeView.SelectedNode != null)
                {
                    selectedNode = _TreeView.SelectedNode.PreviousNode;

                    if (selectedNode == null)
                        selectedNode = _TreeView.SelectedNode.Parent;
                }

                tree.Parent.Nodes.Remove(tree);

                if (_TreeView.SelectedNode == null)
                    _TreeView.SelectedNode = selectedNode;
            }
            else if (msg.Value == EnumGuiUnitChangeType.CoreChanged || msg.Value == EnumGuiUnitChangeType.SettingsChanged || msg.Value == EnumGuiUnitChangeType.Rebuild)
            {
                // A repaint is enough because GuiUnitNode reads Text and Icon from the unit on
                // every draw.
                _TreeView.Invalidate();
            }
            else if (msg.Value == EnumGuiUnitChangeType.Selected)
            {
                // A unit not found in the view gives null here.
                _TreeView.SelectedNode = GuiUnitToTreeNodeAdv(msg.SourceUnit);
            }
        }

        /// <summary>
        /// A view node's Tag holds its model Node; only a GuiUnitNode yields a unit, anything else
        /// gives null.
        /// </summary>
        private GuiUnit TreeNodeToGuiUnit(TreeNodeAdv node)
        {
            if (node == null)
                return null;
            GuiUnitNode tree = node.Tag as GuiUnitNode;

            if (tree == null)
                return null;
            else
                return tree.GuiUnit;
        }

        /// <summary>
        /// The view's root is checked first, then its descendants are searched depth first.
        /// </summary>
        private TreeNodeAdv GuiUnitToTreeNodeAdv(GuiUnit guiUnit)
        {
            if (guiUnit == null)
                return null;

            if (guiUnit == TreeNodeToGuiUnit(_TreeView.Root))
                return _TreeView.Root;

            return GuiUnitToTreeNodeAdv(guiUnit, _TreeView.Root.Children, true);
        }

        /// <summary>
        /// Pre-order depth-first search: each node is compared before its children and the first
        /// match wins; bTree false limits the search to the given level.
        /// </summary>
        private TreeNodeAdv GuiUnitToTreeNodeAdv(GuiUnit guiUnit, ICollection<TreeNodeAdv> nodeCollection, bool bTree)
        {
            TreeNodeAdv retVal;

            foreach (TreeNodeAdv item in nodeCollection)
            {
                if (guiUnit == TreeNodeToGuiUnit(item))
                    return item;
                else if (bTree)
                {
                    retVal = GuiUnitToTreeNodeAdv(guiUnit, item.Children, true);
                    if (retVal != null)
                        return retVal;
                }
            }

            return null;
        }

        /// <summary>
        /// Model-side counterpart, used where Node collections themselves must change (Added and
        /// BeforeRemove).
        /// </summary>
        private Node GuiUnitToNode(GuiUnit guiUnit)
        {
            return GuiUnitToNode(guiUnit, _TreeModel.Nodes, true);
        }

        private Node GuiUnitToNode(GuiUnit guiUnit, Collection<Node> nodeCollection, bool bTree)
        {
            Node retVal;
            GuiUnitNode unit;

            if (guiUnit == null)
                return null;

            // Items that are not GuiUnitNodes are skipped together with their subtrees.
            foreach (var item in nodeCollection)
            {
                unit = item as GuiUnitNode;

                if (unit != null)
                {
                    if (guiUnit == unit.GuiUnit)
                        return item;
                    else if (bTree)
                    {
                        retVal = GuiUnitToNode(guiUnit, unit.Nodes, true);
                        if (retVal != null)
                            return retVal;
                    }
                }


            }

            return null;
        }

        /// <summary>
        /// Clears the target, then adds the unit's commands in their order except the properties
        /// command, which comes last after a separator. A null unit or an empty command list leaves
        /// the target empty.
        /// </summary>
        private void PrepareContextMenu(GuiUnit guiUnit, ToolStripItemCollection rootCollection)
        {
            rootCollection.Clear();

            if (guiUnit == null)
                return;

            var commands = guiUnit.Commands;

            if (commands.Count == 0)
                return;

            var cmdProperty = guiUnit.GetGuiCommand<GuiCmdShowPropertiesPanel>();

            foreach (var cmd in commands)
            {
                if (cmd != cmdProperty)
                {
                    var item = CreateMenuPath(rootCollection, cmd);
                    cmd.InitMenuItem(item);
                }
            }

            if (cmdProperty != null)
            {

                // More than one command means at least one other item was added above: [Delete,
                // Properties] gives Delete, separator, Properties, while [Properties] alone gets
                // no separator.
                if (commands.Count > 1)
                {
                    var sep = new ToolStripSeparator();
                    rootCollection.Add(sep);
                }

                var item = CreateMenuPath(rootCollection, cmdProperty);
                cmdProperty.InitMenuItem(item);
            }
        }

        /// <summary>
        /// Splits FullName on '/', reusing an existing item with the same Text at each level and
        /// creating missing ones, then returns the leaf. "Add/Filter/Low" followed by
        /// "Add/Filter/High" shares the "Add" and "Filter" items and gets two leaves under
        /// "Filter".
        /// </summary>
        private ToolStripMenuItem CreateMenuPath(ToolStripItemCollection rootCollection, GuiCommand cmd)
        {

            var path = cmd.FullName.Split('/');

            var item = rootCollection.OfType<ToolStripMenuItem>().FirstOrDefault(p => p.Text == path[0]);

            if (item == null)
            {
                // Intermediate items get the click handler too; it ignores any item whose Tag is
                // not a GuiCommand.
                item = new ToolStripMenuItem(path[0], null, _ContextMenu_ItemClicked);
                rootCollection.Add(item);
            }

            for (int i = 1; i < path.Length; i++)
            {
                var sub = item.DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(p => p.Text == path[i]);

                if (sub == null)
                {
                    sub = new ToolStripMenuItem(path[i], null, _ContextMenu_ItemClicked);
                    item.DropDownItems.Add(sub);
                }

                item = sub;
            }

            return item;

        }

        /// <summary>
        /// Runs the GuiCommand stored in the clicked item's Tag; the context menu is closed before
        /// the command executes.
        /// </summary>
        private void _ContextMenu_ItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem itemMenu = sender as ToolStripMenuItem;

            if (itemMenu == null)
                return;

            GuiCommand cmd = itemMenu.Tag as GuiCommand;

            if (cmd == null)
                return;

            _ContextMenu.Close();
            cmd.Execute();
        }

        /// <summary>
        /// The menu is rebuilt from the clicked node's unit on every right click, so it lists that
        /// unit's current commands; nodes without a unit get no menu.
        /// </summary>
        private void _TreeView_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                GuiUnit guiUnit = TreeNodeToGuiUnit(e.Node);
                if (guiUnit == null)
                    return;

                PrepareContextMenu(guiUnit, _ContextMenu.Items);
                _ContextMenu.Show(_TreeView,e.Location);
            }
        }

        /// <summary>
        /// Delete runs the selected unit's GuiCmdDelete only if the unit has one and it is Enabled.
        /// </summary>
        private void _TreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
                return;

            GuiUnit guiUnit = SelectedGuiUnit;
            if (guiUnit == null)
                return;

            GuiCommand cmd = guiUnit.GetGuiCommand<GuiCmdDelete>();
            if (cmd != null && cmd.Enabled)
                cmd.Execute();
        }

        /// <summary>
        /// Left double-click runs the unit's RunCMD; the event is marked handled only when the
        /// command actually ran.
        /// </summary>
        private void _TreeView_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            GuiUnit guiUnit = TreeNodeToGuiUnit(e.Node);
            if (guiUnit == null || guiUnit.RunCMD == null)
                return;

            if (guiUnit.RunCMD.Enabled)
            {
                guiUnit.RunCMD.Execute();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the first dragged node is used, and only for a left-button drag of a unit whose
        /// CanLinked is true.
        /// </summary>
        private void _TreeView_ItemDrag_1(object sender, ItemDragEventArgs e)
        {
            _TreeNodeToExpand = null;
            if (e.Button != MouseButtons.Left)
                return;

            TreeNodeAdv[] nodes = e.Item as TreeNodeAdv[];
            if (nodes == null)
                return;

            GuiUnit guiUnit = TreeNodeToGuiUnit(nodes[0]);
            if (guiUnit == null)
                return;

            if (!guiUnit.CanLinked)
                return;

            // The unit travels as an IDataObject; DragOver and DragDrop read it back with
            // GetFromIDataObject.
            _TreeView.DoDragDrop(guiUnit.GetIDataObject(), DragDropEffects.Link);
        }

        /// <summary>
        /// Accepts whatever the source allows for now; DragOver then narrows this per node under
        /// the cursor.
        /// </summary>
        private void _TreeView_DragEnter_1(object sender, DragEventArgs e)
        {
            e.Effect = e.AllowedEffect;
            _TreeNodeToExpand = null;
        }

        /// <summary>
        /// Links the dragged unit into the unit under the cursor and expands that node. Dropping a
        /// unit on itself does nothing, and only a Link effect creates the link.
        /// </summary>
        private void _TreeView_DragDrop_1(object sender, DragEventArgs e)
        {
            Point pt = _TreeView.PointToClient(new Point(e.X, e.Y));
            TreeNodeAdv node = _TreeView.GetNodeAt(pt);

            GuiUnit sourceUnit = GuiUnit.GetFromIDataObject(e.Data);
            GuiUnit targetUnit = TreeNodeToGuiUnit(node);

            if (sourceUnit != null && sourceUnit != targetUnit)
            {
                if (e.Effect == DragDropEffects.Link)
                {
                    targetUnit.AddLink(sourceUnit);
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// Called repeatedly during a drag: it times auto-expansion of the hovered node and decides
        /// whether that node accepts the drop. An accepted target is selected as visual feedback.
        /// </summary>
        private void _TreeView_DragOver_1(object sender, DragEventArgs e)
        {
            Point pt = _TreeView.PointToClient(new Point(e.X, e.Y));
            TreeNodeAdv node = _TreeView.GetNodeAt(pt);

            if (node == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Already expanded nodes skip the timing; moving to a new collapsed node restarts the
            // clock.
            if (!node.IsExpanded)
            {
                if (_TreeNodeToExpand != node)
                {
                    _TreeNodeToExpand = node;
                    _EnterTreeNodeDate = DateTime.Now;
                }
                else if ((DateTime.Now - _EnterTreeNodeDate).TotalSeconds > AutoExpandDelay)
                    node.Expand();
            }

            GuiUnit targetUnit = TreeNodeToGuiUnit(node);
            GuiUnit sourceUnit = GuiUnit.GetFromIDataObject(e.Data);

            // A null target, or one whose CanAcceptLink rejects the source, shows the no-drop
            // cursor.
            if (targetUnit == null || !targetUnit.CanAcceptLink(sourceUnit))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = e.AllowedEffect;
            _TreeView.SelectedNode = node;
            _TreeView.Invalidate();
        }

        /* Описание темы panel */
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        /// <summary>
        /// Built lazily by the ThemeLocalization property.
        /// </summary>
        private static ThemeLocalization _themeLocalization = null;

        /* Создание темы по умолчанию */
        public static ThemeV3 CreateDefaultTheme()
        {
            // The keys added here must match the ones ApplyTheme reads.
            ThemeV3 theme = new ThemeV3();
            theme.Add("BackColor", new ThemeColorV3(SystemColors.Window));
            theme.Add("ForeColor", new ThemeColorV3(SystemColors.WindowText));
            theme.Add("LineColor", new ThemeColorV3(Color.Black));
            theme.Add("Font", new ThemeFontV3("Microsoft Sans Serif", 9f));

            return theme;
        }

        /* Описание локализации в эдиторе */
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // Built on the first read and reused afterwards.
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.Add("BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.Add("ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
                    _themeLocalization.Add("LineColor", new ThemeLocalization("en", "Line color", "ru", "Цвет линий"));
                    _themeLocalization.Add("Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                }

                return _themeLocalization;
            }
        }

        /* Описание темы по умолчанию */
        public static ThemeV3 DefaultTheme
        {
            // Returns a Clone, so callers that modify the result leave the stored default
            // unchanged.
            get { return (ThemeV3)_defaultTheme.Clone(); }
            set
            {
                if (_defaultTheme == value)
                    return;

                // Assigning null restores the built-in theme from CreateDefaultTheme.
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }

                BaseTreeNode.Validate(_defaultTheme, value, true, true);
                _defaultTheme = value;
            }
        }

        /// <summary>
        /// Assigning a theme applies it to the tree at once.
        /// </summary>
        public ThemeV3 Theme
        {
            get { return _Theme; }
            set
            {
                _Theme = value;
                ApplyTheme();
            }
        }

        /// <summary>
        /// Used by the constructor to apply the starting theme.
        /// </summary>
        private void InitTheme(ThemeV3 theme)
        {
            _Theme = theme;
            ApplyTheme();
        }

        private void ApplyTheme()
        {
            _TreeView.BackColor = _Theme.Node<ThemeColorV3>("BackColor").Color;
            // The drag-drop mark takes the background color, so it blends into the tree.
            _TreeView.DragDropMarkColor = _TreeView.BackColor;

            _TreeView.ForeColor = _Theme.Node<ThemeColorV3>("ForeColor").Color;

            _TreeView.LineColor = _Theme.Node<ThemeColorV3>("LineColor").Color;
            // A new Font is created from the descriptor each time the theme is applied.
            _TreeView.Font = _Theme.Node<ThemeFontV3>("Font").Descriptor.Create();
        }

        #region Icon

        /// <summary>
        /// Static and shared by every panel; the constructor reads it, so it must be set before a
        /// panel is created.
        /// </summary>
        public static Icon DefaultIcon { get; set; }

        #endregion

        #region Toolbar

        /// <summary>
        /// Shows or hides the toolbar directly; the constructor sets it from GuiView.View.
        /// </summary>
        public bool VisibleOfToolbar
        {
            get { return _ToolBar.Visible; }
            set { _ToolBar.Visible = value; }
        }

        /// <summary>
        /// Adds a new graph through the measurement's Graphs command; does nothing while
        /// disconnected.
        /// </summary>
        private void _BtnAddGraph_Click(object sender, EventArgs e)
        {
            if (Connector.IsValid)
                Connector.Instance.Graphs.CommandNewGraph.Execute();
        }

        /// <summary>
        /// Decides per node whether the name may be edited: nodes without a unit never can, others
        /// ask GetEnabledOfName.
        /// </summary>
        private void _NodeTextBox_IsEditEnabledValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            GuiUnit guiUnit = TreeNodeToGuiUnit(e.Node);

            if (guiUnit == null)
                e.Value = false;
            else
                e.Value = guiUnit.GetEnabledOfName();
        }

        #endregion

        private void _ToolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementPanel));
            this._ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this._TreeView = new Aga.Controls.Tree.TreeViewAdv();
            this._NodeIcon = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this._NodeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this._ToolBar = new System.Windows.Forms.ToolStrip();
            this._BtnAddSource = new System.Windows.Forms.ToolStripDropDownButton();
            this._BtnAddGraph = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._BtnAddMath = new System.Windows.Forms.ToolStripDropDownButton();
            this._BtnImportSignal = new System.Windows.Forms.ToolStripDropDownButton();
            this._ContextMenu.SuspendLayout();
            this._ToolBar.SuspendLayout();
            this.SuspendLayout();

            // 
            // _ContextMenu
            // 
            this._ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this._ContextMenu.Name = "_СontextMenu";
            resources.ApplyResources(this._ContextMenu, "_ContextMenu");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // _TreeView
            // 
            this._TreeView.AllowDrop = true;
            this._TreeView.BackColor = System.Drawing.SystemColors.Window;
            this._TreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._TreeView.DefaultToolTipProvider = null;
            resources.ApplyResources(this._TreeView, "_TreeView");
            this._TreeView.DragDropMarkColor = System.Drawing.SystemColors.GrayText;
            this._TreeView.DragDropMarkWidth = 0F;
            this._TreeView.LineColor = System.Drawing.SystemColors.ControlDark;
            this._TreeView.Model = null;
            this._TreeView.Name = "_TreeView";
            this._TreeView.NodeControls.Add(this._NodeIcon);
            this._TreeView.NodeControls.Add(this._NodeTextBox);
            this._TreeView.RowHeight = 24;
            this._TreeView.SelectedNode = null;
            this._TreeView.ShiftFirstNode = true;
            this._TreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._TreeView_ItemDrag_1);
            this._TreeView.NodeMouseClick += (sender, e) => _TreeView_NodeMouseClick(sender, e);
            this._TreeView.NodeMouseDoubleClick += (sender, e) => _TreeView_NodeMouseDoubleClick(sender, e);
            this._TreeView.SelectionChanged += (sender, e) => _TreeView_SelectionChanged(sender, e);
            this._TreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this._TreeView_DragDrop_1);
            this._TreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this._TreeView_DragEnter_1);
            this._TreeView.DragOver += new System.Windows.Forms.DragEventHandler(this._TreeView_DragOver_1);
            this._TreeView.KeyUp += (sender, e) => _TreeView_KeyUp(sender, e);
            // _NodeIcon
            this._NodeIcon.DataPropertyName = "Icon";
            this._NodeIcon.LeftMargin = 1;
            this._NodeIcon.ParentColumn = null;
            this._NodeIcon.ScaleMode = Aga.Controls.Tree.ImageScaleMode.Clip;
            // _NodeTextBox
            this._NodeTextBox.DataPropertyName = "Text";
            this._NodeTextBox.EditEnabled = true;
            this._NodeTextBox.IncrementalSearchEnabled = true;
            this._NodeTextBox.LeftMargin = 3;
            this._NodeTextBox.ParentColumn = null;
            this._NodeTextBox.DrawText += (sender, e) => _NodeTextBox_DrawText(sender, e);
            this._NodeTextBox.IsEditEnabledValueNeeded += (sender, e) => _NodeTextBox_IsEditEnabledValueNeeded(sender, e);
            // _ToolBar
            this._ToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._ToolBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._ToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._BtnAddSource,
            this._BtnAddGraph,
            this.toolStripSeparator1,
            this._BtnAddMath,
            this._BtnImportSignal});
            resources.ApplyResources(this._ToolBar, "_ToolBar");
            this._ToolBar.Name = "_ToolBar";
            this._ToolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._ToolBar_ItemClicked);

            this._BtnAddSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._BtnAddSource, "_BtnAddSource");
            this._BtnAddSource.Name = "_BtnAddSource";
            // 
            // _BtnAddGraph
            // 
            this._BtnAddGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._BtnAddGraph, "_BtnAddGraph");
            this._BtnAddGraph.Name = "_BtnAddGraph";
            this._BtnAddGraph.Click += new System.EventHandler(this._BtnAddGraph_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _BtnAddMath
            // 
            this._BtnAddMath.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._BtnAddMath, "_BtnAddMath");
            this._BtnAddMath.Name = "_BtnAddMath";
            // 
            // _BtnImportSignal
            // 
            this._BtnImportSignal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._BtnImportSignal, "_BtnImportSignal");
            this._BtnImportSignal.Name = "_BtnImportSignal";
            // 
            // MeasurementPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._TreeView);
            this.Controls.Add(this._ToolBar);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight));
            this.DoubleBuffered = true;
            this.HideOnClose = true;
            this.Name = "MeasurementPanel";
            this._ContextMenu.ResumeLayout(false);
            this._ToolBar.ResumeLayout(false);
            this._ToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private ToolStripButton _BtnAddGraph;
        private Aga.Controls.Tree.TreeViewAdv _TreeView;
        private Aga.Controls.Tree.NodeControls.NodeIcon _NodeIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox _NodeTextBox;
        private ToolStrip _ToolBar;
        private ToolStripDropDownButton _BtnAddSource;
        private ToolStripDropDownButton _BtnAddMath;
        private ToolStripDropDownButton _BtnImportSignal;
        private ToolStripSeparator toolStripSeparator1;

        #endregion
    }

    /// <summary>
    /// Model node adapting a GuiUnit to the tree: NodeIcon and NodeTextBox bind to its Icon and
    /// Text properties through DataPropertyName.
    /// </summary>
    public class GuiUnitNode : Aga.Controls.Tree.Node
    {
        private GuiUnit _GuiUnit;

        /// <summary>
        /// The empty base text is never shown, because Text is overridden to read the unit's name.
        /// </summary>
        public GuiUnitNode(GuiUnit guiUnit)
            : base("")
        {
            _GuiUnit = guiUnit;
        }

        public GuiUnit GuiUnit
        {
            get { return _GuiUnit; }
        }

        public System.Drawing.Image Icon
        {
            get { return _GuiUnit.Icon; }
        }

        /// <summary>
        /// In-place edits write straight to the unit's Name; an exception from that setter is
        /// reported through MessageLib instead of being rethrown, so the tree keeps showing
        /// whatever name the unit still has.
        /// </summary>
        public override string Text
        {
            get
            {
                return _GuiUnit.Name;
            }
            set
            {
                try
                {
                    _GuiUnit.Name = value; //Название узла в дереве берется из названия юнита
                }
                catch (Exception ex)
                {
                    MessageLib.OutputException(ex);
                }
            }
        }

    }
}
