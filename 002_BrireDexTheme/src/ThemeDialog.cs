/*
 * An editor form for a theme tree: it shows the tree in a two-column tree view and lets the user
 * change colors, fonts and pens, add or remove entries, and load or save themes as XML files. The
 * constructor keeps the passed theme as BakTheme and puts a clone in Theme; every edit goes to
 * that clone, and the default theme is used by New and to validate loaded files. DisplayTheme
 * rebuilds the tree model from Theme through the recursive AddNode, both on form load and after a
 * whole theme is replaced. Single adds and deletes change the theme and the model side by side.
 * Value edits write straight into the theme nodes and raise ThemeChanged.
 */
namespace BrireDex.Theme
{
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Drawing.Drawing2D;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using Aga.Controls.Tree;
    using Aga.Controls.Tree.NodeControls;
    using ValreNor;
    using ValreNor.Controls;
    using BrireDex.Theme.Controls;
    using Altalia.Globalization;
    using Properties;

    public class ThemeDialog:Form
    {
        /// <summary>
        /// Working copy that every edit changes; loading a theme from the toolbar or pressing New
        /// replaces the object, not its contents.
        /// </summary>
        private ThemeV3 _theme = null;
        /// <summary>
        /// The theme passed to the constructor; this form only reads it and hands it out through
        /// BakTheme.
        /// </summary>
        private ThemeV3 _bakTheme = null;
        /// <summary>
        /// Source of the clone made by New, and the reference that a toolbar-loaded theme is passed
        /// to Validate against.
        /// </summary>
        private ThemeV3 _defTheme = null;
        private IContainer components = null;
        private Panel panel1;
        private Button _BtnClose;
        private Button _BtnOk;
        private ContextMenuStrip _ContextMenuStrip;
        private ToolStripMenuItem _MenuItemCopy;
        private ToolStripMenuItem _MenuItemDelete;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem _MenuItemSave;
        private ToolStripMenuItem _MenuItemLoad;
        private ToolStripMenuItem _MenuItemRename;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem _MenuItemActivate;
        private TreeViewAdv _TreeViewAdv;
        private NodeTextBox _NodeTextBox;
        private NodeStateIcon _NodeStateIcon;
        private TreeColumn treeColumn1;
        private TreeColumn treeColumn2;
        private NodeValuePicker _NodeValuePicker;
        private ToolStrip _ToolBar;
        private ToolStripButton _BtnLoad;
        private ToolStripButton _BtnSaveAs;
        private ToolStripMenuItem _MenuItemAddNode;
        private ToolStripMenuItem _MenuItemAddColorNode;
        private ToolStripMenuItem _MenuItemAddFontNode;
        private ToolStripMenuItem _MenuItemAddPenNode;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem _MenuItemAddGroupNode;
        private ToolStripButton _btnNew;

        /// <summary>
        /// Root captions: the default-theme sentence for the one-argument constructor and for New,
        /// the current-theme sentence for the two-argument constructor.
        /// </summary>
        static private LocalizSentence localizableDefTheme = new LocalizSentence("en", "Default theme", "ru", "Тема по умолчанию");
        static private LocalizSentence localizableCurTheme = new LocalizSentence("en", "Current theme", "ru", "Текущая тема");


        /// <summary>
        /// Clones the default theme here, and the three-argument constructor clones that clone
        /// again for the working copy, so deftheme itself is never edited.
        /// </summary>
        public ThemeDialog( ThemeV3 deftheme):this(deftheme, (ThemeV3)deftheme.Clone(), localizableDefTheme.GetTranslation())
        {
        }

        public ThemeDialog(ThemeV3 deftheme, ThemeV3 theme):this(deftheme, theme, localizableCurTheme.GetTranslation())
        {
        }

        /// <summary>
        /// Bound to the tree view in the constructor; after DisplayTheme its root holds exactly one
        /// node, the theme root.
        /// </summary>
        private TreeModel _TreeModel = new TreeModel();

        /// <summary>
        /// A null theme or a null or empty id throws. InitializeComponent must run first because it
        /// creates _TreeViewAdv and _NodeValuePicker, which the following lines use.
        /// </summary>
        public ThemeDialog(ThemeV3 deftheme, ThemeV3 theme, String id):base()
        {
            if (deftheme == null) throw new ArgumentNullException("deftheme");
            if (theme == null) throw new ArgumentNullException("theme");
            if (String.IsNullOrEmpty(id)) throw new ArgumentNullException("id");

            this.InitializeComponent();

            this._defTheme = deftheme;
            this._bakTheme = theme;
            this._theme = (ThemeV3)theme.Clone();
            this.ID = id;

            // Set here because InitializeComponent leaves Model null.
            this._TreeViewAdv.Model = this._TreeModel;

            // The value column has no data binding; showing, visibility and drawing of values all
            // go through these three handlers.
            this._NodeValuePicker.OnShowEditor +=new EventHandler<NodeValuePicker.NodeValuePickerEventArgs>(_NodeValuePicker_OnShowEditor);
            this._NodeValuePicker.IsVisibleValueNeeded += new EventHandler<NodeControlValueEventArgs>(_NodeValuePicker_IsVisibleValueNeeded);
            this._NodeValuePicker.OnDraw += new EventHandler<NodeValuePicker.DrawNodeValuePickerEventArgs>(_NodeValuePicker_OnDraw);
        }

        /// <summary>
        /// Filling the tree on Load rather than in the constructor lets Localization and
        /// ApplicationID, set after construction, take effect for captions.
        /// </summary>
        private void ThemeDialog_Load(object sender, EventArgs e)
        {
            this.DisplayTheme();
        }

        /// <summary>
        /// Raised after a value dialog is confirmed, after a toolbar load and after New; adding,
        /// deleting or renaming nodes does not raise it.
        /// </summary>
        public event EventHandler ThemeChanged;

        private void EmitThemeChangedEvent()
        {
            if (this.ThemeChanged != null)
            {
                this.ThemeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The object returned changes after a toolbar load or New, so a holder of an earlier
        /// reference keeps the old theme.
        /// </summary>
        public ThemeV3 Theme
        {
            get
            {
                return this._theme;
            }
        }

        public ThemeV3 BakTheme
        {
            get
            {
                return this._bakTheme;
            }
        }

        /// <summary>
        /// Root caption, default file name for Save as, and replaced by the file name when a theme
        /// is loaded from the toolbar.
        /// </summary>
        public String ID
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional; when null, AddNode creates nodes with no translation.
        /// </summary>
        public ThemeLocalization Localization
        {
            get;
            set;
        }

        /// <summary>
        /// Written into saved files and compared to the id read by a toolbar load; a null here
        /// matches only a file whose id is also null.
        /// </summary>
        public String ApplicationID
        {
            get;
            set;
        }

        /// <summary>
        /// Discards the whole model, rebuilds it from _theme and expands every level, so all nodes
        /// are visible after each reload.
        /// </summary>
        private void DisplayTheme()
        {
            this.ClearTreeView();
            this.AddNode(null, this.ID, this._theme);
            this._TreeViewAdv.ExpandAll();
        }

        /// <summary>
        /// Searches only the direct children of parent, by exact text; returns null when none
        /// matches.
        /// </summary>
        private Node FindNode(Node parent, String findText)
        {
            foreach(Node node in parent.Nodes)
            {
                if(node.Text == findText) return node;
            }
            return null;
        }

        /// <summary>
        /// Mirrors srcNode and all its descendants under parent (the model root when null),
        /// children in the order of srcNode.IDs. The translation is found through the path _theme
        /// reports for srcNode, so callers attach a new node to the theme before calling this.
        /// </summary>
        private void AddNode(Node parent, String src_id, BaseTreeNode srcNode)
        {
            if (parent == null) parent = this._TreeModel.Root;
            LocalizSentence translation = null;
            if (this.Localization != null)
            {
                var path = this._theme.GetPath(srcNode);
                // An empty path gives no translation, as does a missing localization entry.
                if (!String.IsNullOrEmpty(path))
                {
                    var locNode = this.Localization.NodeByPath<ThemeLocalization>(path);
                    if (locNode != null)
                        translation = locNode.Sentence;
                }
            }
            TreeNodeNode newNode = new TreeNodeNode(src_id, srcNode, translation);
            parent.Nodes.Add(newNode);

            // Recursion depth equals the depth of the theme tree.
            foreach (string id in srcNode.IDs)
            {
                this.AddNode(newNode, id, srcNode.Node(id));
            }
        }

        private void ClearTreeView()
        {
            this._TreeModel.Nodes.Clear();
        }

        private void _TreeViewAdv_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
        }

        private void _TreeViewAdv_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            // A right click opens the context menu on the node it selected.
            if (e.Button != MouseButtons.Right) return;
            // Tag holds the model node behind the clicked row; rows without a TreeNodeNode are
            // ignored.
            TreeNodeNode treenode = e.Node.Tag as TreeNodeNode;
            if (treenode == null) return;
            // The menu items are enabled before the menu is shown, so they match the clicked node.
            this.PrepareContextMenu(treenode);
            this._ContextMenuStrip.Show(this._TreeViewAdv, e.Location);
        }

        /// <summary>
        /// The id itself when the group holds no node of that id, else the id with the first free number, e.g.
        /// "Цвет 2".
        /// </summary>
        private static String FreeID(BaseTreeNode group, String id)
        {
            // Numbering starts at 2 and fills gaps: with "A" and "A 2" taken the loop returns "A
            // 3"; with "A" and "A 3" taken it returns "A 2"; with "A" free it returns "A"
            // unchanged.
            String result = id;
            for (int i = 2; group.Contains(result); i++) result = id + " " + i;
            return result;
        }

        private void PrepareContextMenu(TreeNodeNode node)
        {
            // Only these four items depend on the node having a source; the add and delete items
            // keep whatever state they have.
            Boolean TrueBase = node.SourceNode != null;
            this._MenuItemRename.Enabled = TrueBase;
            this._MenuItemCopy.Enabled = TrueBase;
            this._MenuItemLoad.Enabled = TrueBase;
            this._MenuItemSave.Enabled = TrueBase;
        }

        private void _MenuItemRename_Click(object sender, EventArgs e)
        {
            if (!(this._TreeViewAdv.SelectedNode.Tag is TreeNodeNode)) return;
            // Starts in-place editing of the selected row's text through _NodeTextBox, which is
            // bound to the model's Text property.
            this._NodeTextBox.BeginEdit();
        }

        private void _TreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
        }

        private void _TreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
        }

        private void _MenuItemDelete_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null) return;
            // The root is the edited theme itself and has no group to leave.
            TreeNodeNode parent = treenode.Parent as TreeNodeNode;
            if (parent == null) return;
            // Removes the selected node from its group in the theme and in the tree model.
            parent.SourceNode.Remove(treenode.ID);
            parent.Nodes.Remove(treenode);
        }

        private void _MenuItemSave_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            // Leaves have no children to save; only group nodes whose source is a ThemeV3 go on.
            if (treenode == null || treenode.IsLeaf) return;
            ThemeV3 theme = treenode.SourceNode as ThemeV3;
            if (theme == null) return;
            // The node's text becomes the default file name.
            this.SaveTheme(treenode.Text, theme, "Сохранить как");
        }

        /// <summary>
        /// Loads a file as a new child group of the selected group. Unlike the toolbar load, it
        /// does not check the file's application id and does not call Validate.
        /// </summary>
        private void _MenuItemLoad_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null || treenode.IsLeaf) return;
            if (!(treenode.SourceNode is ThemeV3)) return;
            String id, app_id, version;
            ThemeV3 newTheme;
            this.LoadTheme("Открыть тему", out id, out newTheme, out app_id, out version);
            if (newTheme == null) return;
            // The file name becomes the id, made unique within the group, so loading the same file
            // twice gives "name" and "name 2".
            id = FreeID(treenode.SourceNode, id);
            treenode.SourceNode.Add(id, newTheme);
            this.AddNode(treenode, id, newTheme);
        }

        /// <summary>
        /// Each add handler creates a value with its default settings, picks a unique id, and adds
        /// it to the theme before the model so that AddNode can find its path. It then expands the
        /// selected row so the new child shows; the group variant does not expand.
        /// </summary>
        private void _MenuItemAddColorNode_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null || treenode.IsLeaf) return;
            ThemeColorV3 color = new ThemeColorV3();
            String id = FreeID(treenode.SourceNode, "Цвет");
            treenode.SourceNode.Add(id, color);
            this.AddNode(treenode, id, color);
            this._TreeViewAdv.SelectedNode.Expand();
        }
        private void _MenuItemAddFontNode_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null || treenode.IsLeaf) return;
            ThemeFontV3 font = new ThemeFontV3();
            String id = FreeID(treenode.SourceNode, "Шрифт");
            treenode.SourceNode.Add(id, font);
            this.AddNode(treenode, id, font);
            this._TreeViewAdv.SelectedNode.Expand();
        }
        private void _MenuItemAddPenNode_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null || treenode.IsLeaf) return;
            ThemePenV3 pen = new ThemePenV3();
            String id = FreeID(treenode.SourceNode, "Линия");
            treenode.SourceNode.Add(id, pen);
            this.AddNode(treenode, id, pen);
            this._TreeViewAdv.SelectedNode.Expand();
        }
        private void _MenuItemAddGroupNode_Click(object sender, EventArgs e)
        {
            TreeNodeNode treenode = this._TreeViewAdv.SelectedNode.Tag as TreeNodeNode;
            if (treenode == null || treenode.IsLeaf) return;
            ThemeV3 theme = new ThemeV3();
            String id = FreeID(treenode.SourceNode, "Группа");
            treenode.SourceNode.Add(id, theme);
            this.AddNode(treenode, id, theme);
        }

        /// <summary>
        /// Opens the editor matching the row's value type and writes back only on OK, then raises
        /// ThemeChanged. Group rows open nothing.
        /// </summary>
        private void _NodeValuePicker_OnShowEditor(object sender, NodeValuePicker.NodeValuePickerEventArgs e)
        {
            TreeNodeNode treenode = e.Node.Tag as TreeNodeNode;
            if (treenode == null) return;

            // Dialog locations are in screen coordinates, so the button rectangle is converted
            // from tree view coordinates before docking the color and pen dialogs beside it.
            Rectangle buttonRect = this._TreeViewAdv.RectangleToScreen(e.ButtonRectangle);

            if (treenode.SourceNode is ThemeColorV3)
            {
                ThemeColorV3 treecolor = (ThemeColorV3)treenode.SourceNode;
                using (SimpleColorDialog dlg = new SimpleColorDialog())
                {
                    dlg.StartPosition =FormStartPosition.Manual;
                    dlg.Location = WindowsLib.LocateDocking(buttonRect, dlg.Size, Orientation.Horizontal, EnumCorner.RightBottom);
                    dlg.Color = treecolor.Color;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        treecolor.Color = dlg.Color;
                        this.EmitThemeChangedEvent();
                    }
                }
                return;
            }
            else if (treenode.SourceNode is ThemeFontV3)
            {
                ThemeFontV3 treefont = (ThemeFontV3)treenode.SourceNode;
                // The font dialog uses its default placement, not the docking used for colors and
                // pens.
                using (FontDialog dlg = new FontDialog())
                {
                    dlg.Font = treefont.Descriptor.Create();
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The font descriptor is replaced with a new one, while the pen branch
                        // below changes its descriptor's properties in place.
                        treefont.Descriptor = new ValreNor.GDI.FontDescriptor(dlg.Font);
                        this.EmitThemeChangedEvent();
                    }
                }
                return;
            }
            else if (treenode.SourceNode is ThemePenV3)
            {
                ThemePenV3 treepen = (ThemePenV3)treenode.SourceNode;
                using (PenDialog dlg = new PenDialog())
                {
                    dlg.StartPosition = FormStartPosition.Manual;
                    dlg.Location = WindowsLib.LocateDocking(buttonRect, dlg.Size, Orientation.Horizontal, EnumCorner.RightBottom);
                    dlg.PenColor = treepen.Descriptor.Color;
                    dlg.PenWidth = treepen.Descriptor.Width;
                    dlg.PenStyle = treepen.Descriptor.DashStyle;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        treepen.Descriptor.Color = dlg.PenColor;
                        treepen.Descriptor.Width = dlg.PenWidth;
                        treepen.Descriptor.DashStyle = dlg.PenStyle;
                        this.EmitThemeChangedEvent();
                    }
                }
                return;
            }
        }

        private void _NodeValuePicker_IsVisibleValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            // Empty groups also have no children, so they show the value column too, but OnDraw
            // and OnShowEditor do nothing for a ThemeV3.
            e.Value = e.Node.Children.Count == 0;
        }

        private void _NodeValuePicker_OnDraw(object sender, NodeValuePicker.DrawNodeValuePickerEventArgs e)
        {
            TreeNodeNode treenode = e.Node.Tag as TreeNodeNode;
            if (treenode == null) return;

            Graphics grf = e.Context.Graphics;
            Rectangle valueRect = e.ValueRectangle;

            if (treenode.SourceNode is ThemeColorV3)
            {
                ThemeColorV3 color = (ThemeColorV3)treenode.SourceNode;
                // The swatch is inset by 2 pixels horizontally and 1 vertically, then framed in
                // black.
                valueRect.Inflate(-2, -1);
                using (Brush brsh_color = new SolidBrush(color.Color))
                {
                    grf.FillRectangle(brsh_color, valueRect);
                }
                grf.DrawRectangle(Pens.Black, valueRect);
            }
            else if (treenode.SourceNode is ThemeFontV3)
            {
                ThemeFontV3 font = (ThemeFontV3)treenode.SourceNode;
                String str = String.Format("{0}, {1}pt", font.Descriptor.FamilyName, font.Descriptor.Size);
                // Uses the font's family and style but the tree's font size, so the preview fits
                // the fixed row height; the text is then shortened with an ending ellipsis to fit
                // the cell.
                using (Font font1 = new Font(font.Descriptor.FamilyName, e.Context.Font.Size, font.Descriptor.Style))
                {
                    using (Brush brsh_text = new SolidBrush(this._TreeViewAdv.ForeColor))
                    {
                        str = StringLib.Compact(str, valueRect, grf, font1, StringLib.EllipsisFormat.End);
                        grf.DrawString(str, font1, brsh_text, new RectangleF(valueRect.X, valueRect.Y, valueRect.Width, valueRect.Height));
                    }
                }
            }
            else if (treenode.SourceNode is ThemePenV3)
            {
                ThemePenV3 pen = (ThemePenV3)treenode.SourceNode;
                String str = String.Format("{0}pt", pen.Descriptor.Width);
                using (Brush brsh_text = new SolidBrush(this._TreeViewAdv.ForeColor))
                {
                    using (Pen p = pen.Descriptor.Create())
                    {
                        // The sample line is always 3 pixels wide, whatever width the descriptor
                        // holds; the true width is shown in the text.
                        p.Width = 3f;
                        int w_txt_sz = TextRenderer.MeasureText(grf, str, e.Context.Font).Width;
                        if (valueRect.Width < 1.25 * w_txt_sz)
                        {
                            w_txt_sz = valueRect.Width / 2;
                        }
                        Rectangle txt_rect = valueRect;
                        valueRect.Width -= w_txt_sz;
                        txt_rect.Width = w_txt_sz;
                        // valueRect has already been shrunk, so the text starts one pixel right of
                        // the line area.
                        txt_rect.X = valueRect.Right + 1;
                        grf.DrawString(str, e.Context.Font, brsh_text, new RectangleF(txt_rect.X, txt_rect.Y, txt_rect.Width, txt_rect.Height));
                        // Near-white pens get a black background so the line stays visible.
                        if (p.Color.GetBrightness() > 0.925f) grf.FillRectangle(Brushes.Black, valueRect);
                        Single y = (valueRect.Top + valueRect.Bottom) * 0.5f;
                        grf.DrawLine(p, valueRect.Left, y, valueRect.Right, y);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole working theme with one read from a file. A cancelled dialog returns
        /// quietly; read errors and an application id mismatch are shown in an error box and leave
        /// the current theme untouched.
        /// </summary>
        private void _BtnLoad_Click(object sender, EventArgs e)
        {
            String id, app_id = null, version = null;
            ThemeV3 newTheme;
            try
            {
                this.LoadTheme("Открыть тему", out id, out newTheme, out app_id, out version);

                if (newTheme == null) return;
                if (app_id != this.ApplicationID)
                    throw new Exception("Файл содержит тему от другого приложения");
            }
            catch(Exception ex)
            {
                MessageLib.ShowError("Ошибка", "Не удалось загрузить тему", ex);
                return;
            }

            // Validate gets both the default and the loaded theme before the loaded one becomes
            // the working copy; BakTheme is not affected.
            BaseTreeNode.Validate(this._defTheme, newTheme);
            this._theme = newTheme;
            this.ID = id;
            this.EmitThemeChangedEvent();
            this.DisplayTheme();
        }

        /// <summary>
        /// All outputs stay null when the dialog is cancelled; theme, appID and version are set
        /// only after a file is chosen and read.
        /// </summary>
        private void LoadTheme(String dlgTitle , out String id, out ThemeV3 theme, out String appID, out String version)
        {
            theme = null;
            id = null;
            appID = null;
            version = null;
            
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = "theme";
                dlg.Filter = "Theme files (*.theme)|*.theme|XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.ShowHelp = false;
                dlg.Title = dlgTitle;
                dlg.ValidateNames = true;
                dlg.Multiselect = false;
                
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    theme = new ThemeV3();
                    theme.LoadFromXmlFile(dlg.FileName, out appID, out version);
                    // The id is the bare file name, e.g. "dark.theme" gives "dark".
                    id = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
                }
            }
        }

        private void _BtnSaveAs_Click(object sender, EventArgs e)
        {
            this.SaveTheme(this.ID, this._theme, "Сохранить как...");
        }

        /// <summary>
        /// Writes theme to the chosen file with ApplicationID stamped in, which a later toolbar
        /// load in the same application compares against. Existing files prompt before overwrite,
        /// and the file name is preset to id.
        /// </summary>
        private void SaveTheme(String id, ThemeV3 theme, String dlgTitle)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = true;
                dlg.CreatePrompt = false;
                dlg.DefaultExt = "theme";
                dlg.Filter = "Theme files (*.theme)|*.theme|XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.OverwritePrompt = true;
                dlg.ShowHelp = false;
                dlg.Title = dlgTitle;
                dlg.ValidateNames = false;
                dlg.FileName = id;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    theme.SaveToXmlFile(dlg.FileName, this.ApplicationID);
                }
            }
        }

        private void _BtnClose_Click(object sender, EventArgs e)
        {
            // The form's DialogResult comes from the button's DialogResult property (Cancel here,
            // OK on _BtnOk); neither button copies Theme into BakTheme.
            this.Close();
        }

        private void _BtnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void _btnNew_Click(object sender, EventArgs e)
        {
            // A fresh clone, so earlier edits to the default never carry over.
            this._theme =(ThemeV3)this._defTheme.Clone();
            this.ID = localizableDefTheme.GetTranslation();
            this.EmitThemeChangedEvent();
            this.DisplayTheme();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, so it is disposed here along with the form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. Icon and text node controls share the first column
        /// and bind to the model's Icon and Text properties; the value picker fills the second
        /// column. The context menu is not attached to the tree view; it is shown from
        /// NodeMouseClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThemeDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this._BtnOk = new System.Windows.Forms.Button();
            this._BtnClose = new System.Windows.Forms.Button();
            this._ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._MenuItemRename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._MenuItemAddNode = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemAddColorNode = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemAddFontNode = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemAddPenNode = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._MenuItemAddGroupNode = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._MenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._MenuItemActivate = new System.Windows.Forms.ToolStripMenuItem();
            this._ToolBar = new System.Windows.Forms.ToolStrip();
            this._btnNew = new System.Windows.Forms.ToolStripButton();
            this._BtnLoad = new System.Windows.Forms.ToolStripButton();
            this._BtnSaveAs = new System.Windows.Forms.ToolStripButton();
            this._TreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
            this.treeColumn1 = new Aga.Controls.Tree.TreeColumn();
            this.treeColumn2 = new Aga.Controls.Tree.TreeColumn();
            this._NodeStateIcon = new Aga.Controls.Tree.NodeControls.NodeStateIcon();
            this._NodeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this._NodeValuePicker = new Aga.Controls.Tree.NodeControls.NodeValuePicker();
            this.panel1.SuspendLayout();
            this._ContextMenuStrip.SuspendLayout();
            this._ToolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(_BtnOk);
            this.panel1.Controls.Add(_BtnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 522);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(587, 59);
            this.panel1.TabIndex = 4;
            // 
            // _BtnOk
            // 
            this._BtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOk.Location = new System.Drawing.Point(331, 16);
            this._BtnOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.Size = new System.Drawing.Size(116, 28);
            this._BtnOk.TabIndex = 3;
            this._BtnOk.Text = "OK";
            this._BtnOk.UseVisualStyleBackColor = true;
            this._BtnOk.Click += new System.EventHandler(this._BtnOk_Click);
            // 
            // _BtnClose
            // 
            this._BtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._BtnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnClose.Location = new System.Drawing.Point(455, 16);
            this._BtnClose.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._BtnClose.Name = "_BtnClose";
            this._BtnClose.Size = new System.Drawing.Size(116, 28);
            this._BtnClose.TabIndex = 3;
            this._BtnClose.Text = Resources.ThemeDialog_CloseButton;
            this._BtnClose.UseVisualStyleBackColor = true;
            this._BtnClose.Click += new System.EventHandler(this._BtnClose_Click);
            // 
            // _ContextMenuStrip
            // 
            this._ContextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this._ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._MenuItemRename,
            this.toolStripSeparator2,
            this._MenuItemAddNode,
            this._MenuItemCopy,
            this._MenuItemDelete,
            this.toolStripSeparator1,
            this._MenuItemSave,
            this._MenuItemLoad,
            this.toolStripSeparator3,
            this._MenuItemActivate});
            this._ContextMenuStrip.Name = "_ContextMenuStrip";
            this._ContextMenuStrip.Size = new System.Drawing.Size(191, 190);
            // 
            // _MenuItemRename
            // 
            this._MenuItemRename.Name = "_MenuItemRename";
            this._MenuItemRename.Size = new System.Drawing.Size(190, 24);
            this._MenuItemRename.Text = "Переименовать";
            this._MenuItemRename.Click += new System.EventHandler(this._MenuItemRename_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(187, 6);
            // 
            // _MenuItemAddNode
            // 
            this._MenuItemAddNode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._MenuItemAddColorNode,
            this._MenuItemAddFontNode,
            this._MenuItemAddPenNode,
            this.toolStripSeparator4,
            this._MenuItemAddGroupNode});
            this._MenuItemAddNode.Name = "_MenuItemAddNode";
            this._MenuItemAddNode.Size = new System.Drawing.Size(190, 24);
            this._MenuItemAddNode.Text = "Добавить";
            // 
            // _MenuItemAddColorNode
            // 
            this._MenuItemAddColorNode.Name = "_MenuItemAddColorNode";
            this._MenuItemAddColorNode.Size = new System.Drawing.Size(159, 24);
            this._MenuItemAddColorNode.Text = "Цвет";
            this._MenuItemAddColorNode.Click += new System.EventHandler(this._MenuItemAddColorNode_Click);
            // 
            // _MenuItemAddFontNode
            // 
            this._MenuItemAddFontNode.Name = "_MenuItemAddFontNode";
            this._MenuItemAddFontNode.Size = new System.Drawing.Size(159, 24);
            this._MenuItemAddFontNode.Text = "Шрифт";
            this._MenuItemAddFontNode.Click += new System.EventHandler(this._MenuItemAddFontNode_Click);
            // 
            // _MenuItemAddPenNode
            // 
            this._MenuItemAddPenNode.Name = "_MenuItemAddPenNode";
            this._MenuItemAddPenNode.Size = new System.Drawing.Size(159, 24);
            this._MenuItemAddPenNode.Text = "Цвет линии";
            this._MenuItemAddPenNode.Click += new System.EventHandler(this._MenuItemAddPenNode_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(156, 6);
            // 
            // _MenuItemAddGroupNode
            // 
            this._MenuItemAddGroupNode.Name = "_MenuItemAddGroupNode";
            this._MenuItemAddGroupNode.Size = new System.Drawing.Size(159, 24);
            this._MenuItemAddGroupNode.Text = "Группу";
            this._MenuItemAddGroupNode.Click += new System.EventHandler(this._MenuItemAddGroupNode_Click);
            // 
            // _MenuItemCopy
            // 
            this._MenuItemCopy.Name = "_MenuItemCopy";
            this._MenuItemCopy.Size = new System.Drawing.Size(190, 24);
            this._MenuItemCopy.Text = "Скопировать";
            // 
            // _MenuItemDelete
            // 
            this._MenuItemDelete.Name = "_MenuItemDelete";
            this._MenuItemDelete.Size = new System.Drawing.Size(190, 24);
            this._MenuItemDelete.Text = "Удалить";
            this._MenuItemDelete.Click += new System.EventHandler(this._MenuItemDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(187, 6);
            // 
            // _MenuItemSave
            // 
            this._MenuItemSave.Name = "_MenuItemSave";
            this._MenuItemSave.Size = new System.Drawing.Size(190, 24);
            this._MenuItemSave.Text = "Сохранить";
            this._MenuItemSave.Click += new System.EventHandler(this._MenuItemSave_Click);
            // 
            // _MenuItemLoad
            // 
            this._MenuItemLoad.Name = "_MenuItemLoad";
            this._MenuItemLoad.Size = new System.Drawing.Size(190, 24);
            this._MenuItemLoad.Text = "Загрузить";
            this._MenuItemLoad.Click += new System.EventHandler(this._MenuItemLoad_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(187, 6);
            // 
            // _MenuItemActivate
            // 
            this._MenuItemActivate.Name = "_MenuItemActivate";
            this._MenuItemActivate.Size = new System.Drawing.Size(190, 24);
            this._MenuItemActivate.Text = "Активировать";
            // 
            // _ToolBar
            // 
            this._ToolBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._ToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnNew,
            this._BtnLoad,
            this._BtnSaveAs});
            this._ToolBar.Location = new System.Drawing.Point(0, 0);
            this._ToolBar.Name = "_ToolBar";
            this._ToolBar.Size = new System.Drawing.Size(587, 31);
            this._ToolBar.TabIndex = 7;
            this._ToolBar.Text = "toolStrip1";
            // 
            // _btnNew
            // 
            this._btnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnNew.Image = ((System.Drawing.Image)(resources.GetObject("_btnNew.Image")));
            this._btnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnNew.Name = "_btnNew";
            this._btnNew.Size = new System.Drawing.Size(28, 28);
            this._btnNew.Text = "New";
            this._btnNew.ToolTipText = Resources.ThemeDialog_NewThema;
            this._btnNew.Click += new System.EventHandler(this._btnNew_Click);
            // 
            // _BtnLoad
            // 
            this._BtnLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._BtnLoad.Image = ((System.Drawing.Image)(resources.GetObject("_BtnLoad.Image")));
            this._BtnLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._BtnLoad.Name = "_BtnLoad";
            this._BtnLoad.Size = new System.Drawing.Size(28, 28);
            this._BtnLoad.Text = "Load";
            this._BtnLoad.ToolTipText = Resources.ThemeDialog_LoadThema;
            this._BtnLoad.Click += new System.EventHandler(this._BtnLoad_Click);
            // 
            // _BtnSaveAs
            // 
            this._BtnSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._BtnSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("_BtnSaveAs.Image")));
            this._BtnSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._BtnSaveAs.Name = "_BtnSaveAs";
            this._BtnSaveAs.Size = new System.Drawing.Size(28, 28);
            this._BtnSaveAs.Text = "Save as";
            this._BtnSaveAs.ToolTipText = Resources.ThemeDialog_SaveThemaAs;
            this._BtnSaveAs.Click += new System.EventHandler(this._BtnSaveAs_Click);
            // 
            // _TreeViewAdv
            // 
            this._TreeViewAdv.BackColor = System.Drawing.SystemColors.Window;
            this._TreeViewAdv.Columns.Add(this.treeColumn1);
            this._TreeViewAdv.Columns.Add(this.treeColumn2);
            this._TreeViewAdv.DefaultToolTipProvider = null;
            this._TreeViewAdv.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TreeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
            this._TreeViewAdv.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._TreeViewAdv.GridLineStyle = ((Aga.Controls.Tree.GridLineStyle)((Aga.Controls.Tree.GridLineStyle.Horizontal | Aga.Controls.Tree.GridLineStyle.Vertical)));
            this._TreeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
            this._TreeViewAdv.Location = new System.Drawing.Point(0, 31);
            this._TreeViewAdv.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._TreeViewAdv.Model = null;
            this._TreeViewAdv.Name = "_TreeViewAdv";
            this._TreeViewAdv.NodeControls.Add(this._NodeStateIcon);
            this._TreeViewAdv.NodeControls.Add(this._NodeTextBox);
            this._TreeViewAdv.NodeControls.Add(this._NodeValuePicker);
            this._TreeViewAdv.RowHeight = 18;
            this._TreeViewAdv.SelectedNode = null;
            this._TreeViewAdv.Size = new System.Drawing.Size(587, 491);
            this._TreeViewAdv.TabIndex = 6;
            this._TreeViewAdv.UseColumns = true;
            this._TreeViewAdv.NodeMouseClick += new System.EventHandler<Aga.Controls.Tree.TreeNodeAdvMouseEventArgs>(this._TreeViewAdv_NodeMouseClick);
            this._TreeViewAdv.NodeMouseDoubleClick += new System.EventHandler<Aga.Controls.Tree.TreeNodeAdvMouseEventArgs>(this._TreeViewAdv_NodeMouseDoubleClick);
            // 
            // treeColumn1
            // 
            this.treeColumn1.Header = "";
            this.treeColumn1.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumn1.TooltipText = null;
            this.treeColumn1.Width = 250;
            // 
            // treeColumn2
            // 
            this.treeColumn2.Header = "";
            this.treeColumn2.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumn2.TooltipText = null;
            this.treeColumn2.Width = 150;
            // 
            // _NodeStateIcon
            // 
            this._NodeStateIcon.DataPropertyName = "Icon";
            this._NodeStateIcon.LeftMargin = 1;
            this._NodeStateIcon.ParentColumn = this.treeColumn1;
            this._NodeStateIcon.ScaleMode = Aga.Controls.Tree.ImageScaleMode.Clip;
            // 
            // _NodeTextBox
            // 
            this._NodeTextBox.DataPropertyName = "Text";
            this._NodeTextBox.EditEnabled = true;
            this._NodeTextBox.IncrementalSearchEnabled = true;
            this._NodeTextBox.LeftMargin = 3;
            this._NodeTextBox.ParentColumn = this.treeColumn1;
            this._NodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisWord;
            // 
            // _NodeValuePicker
            // 
            this._NodeValuePicker.LeftMargin = 0;
            this._NodeValuePicker.ParentColumn = this.treeColumn2;
            // 
            // ThemeDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(587, 581);
            this.Controls.Add(this._TreeViewAdv);
            this.Controls.Add(this._ToolBar);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ThemeDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Resources.ThemeDialog_Interface_settings;
            this.Load += new System.EventHandler(this.ThemeDialog_Load);
            this.panel1.ResumeLayout(false);
            this._ContextMenuStrip.ResumeLayout(false);
            this._ToolBar.ResumeLayout(false);
            this._ToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
