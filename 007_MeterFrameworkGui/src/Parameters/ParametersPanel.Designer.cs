using System.Drawing;
using System.Windows.Forms;
using Altalia.Themes;
using ValreNor;
using ValreNor.DockExtension;
using BrireDex.Theme;

namespace MeterFramework.Gui.Parameters
{
    public partial class ParametersPanel
    {
        private DockManager _dockManager;
        private ThemeV3 _theme;
        private static ThemeLocalization _themeLocalization = null;
        private System.ComponentModel.IContainer components;
        private DockingContainer _panel;
        private ContextMenuStrip _ContextMenu;
        private ToolStripMenuItem _MenuItemSortBySource;
        private ToolStripMenuItem _MenuItemSortByType;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem _MenuItemHorizontal;
        private ToolStripMenuItem _MenuItemVertical;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._panel = new DockingContainer();
            this._ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._MenuItemSortBySource = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemSortByType = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._MenuItemHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemVertical = new System.Windows.Forms.ToolStripMenuItem();
            this._ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panel
            // 
            this._panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panel.Location = new System.Drawing.Point(0, 0);
            this._panel.Margin = new System.Windows.Forms.Padding(0);
            this._panel.ContextMenuStrip = this._ContextMenu;
            this._panel.Name = "_panel";
            this._panel.Size = new System.Drawing.Size(276, 442);
            this._panel.TabIndex = 0;
            // 
            // _ContextMenu
            // 
            this._ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this._MenuItemSortBySource,
                this._MenuItemSortByType,
                this.toolStripSeparator1,
                this._MenuItemHorizontal,
                this._MenuItemVertical});
            this._ContextMenu.Name = "_ContextMenu";
            this._ContextMenu.Size = new System.Drawing.Size(304, 98);
            // 
            // _MenuItemSortBySource
            // 
            this._MenuItemSortBySource.Name = "_MenuItemSortBySource";
            this._MenuItemSortBySource.Size = new System.Drawing.Size(303, 22);
            this._MenuItemSortBySource.Text = "Сортировать параметры по источникам";
            // 
            // _MenuItemSortByType
            // 
            this._MenuItemSortByType.Name = "_MenuItemSortByType";
            this._MenuItemSortByType.Size = new System.Drawing.Size(303, 22);
            this._MenuItemSortByType.Text = "Сортировать параметры по типу";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(300, 6);
            // 
            // _MenuItemHorizontal
            // 
            this._MenuItemHorizontal.Name = "_MenuItemHorizontal";
            this._MenuItemHorizontal.Size = new System.Drawing.Size(303, 22);
            this._MenuItemHorizontal.Text = "Расположить параметры по горизонтали";
            this._MenuItemHorizontal.Click += new System.EventHandler(this._MenuItemHorizontal_Click);
            // 
            // _MenuItemVertical
            // 
            this._MenuItemVertical.Name = "_MenuItemVertical";
            this._MenuItemVertical.Size = new System.Drawing.Size(303, 22);
            this._MenuItemVertical.Text = "Расположить параметры по вертикали";
            this._MenuItemVertical.Click += new System.EventHandler(this._MenuItemVertical_Click);
            // 
            // ParametersPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._panel);
            this.Name = "ParametersPanel";
            this.Size = new System.Drawing.Size(276, 442);
            this._ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ThemeV3 Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                ApplyTheme();
            }
        }

        private void ApplyTheme()
        {
            BackColor = _theme.Node<ThemeColorV3>("BackColor").Color;
        }

        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        public static ThemeV3 CreateDefaultTheme()
        {
            var ret = new ThemeV3();
            ret.Add("BackColor", new ThemeColorV3(SystemColors.Window));
            return ret;
        }

        // словарь локализации "темы"
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.Add("BackColor", new ThemeLocalization("en", "Back color", new string[] { "ru", "Цвет фона" }));
                }
                return _themeLocalization;
            }
        }
        public static ThemeV3 DefaultTheme
        {
            get
            {
                // отдаем клон, чтобы оригинальный не подменили
                return (ThemeV3)_defaultTheme.Clone();
            }
            set
            {
                if (_defaultTheme == value)
                    return; // ссылки совпадают

                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }
                // проверяем
                BaseTreeNode.Validate(_defaultTheme, value, true, true);
                _defaultTheme = value;
            }
        }

    }
}
