/*
 * A dockable panel that shows the GUI unit currently selected through a measurement connector in a
 * PropertyGrid, and keeps the grid and the window caption in step with the connector's messages. A
 * connection change or a Selected message reloads the selection through Init, settings or core
 * changes on the shown object refresh the grid, and Unselected clears it. Appearance comes from a
 * theme whose named color and font nodes are copied onto the grid each time Theme is set. The
 * constructor assigns a copy of the static default theme after InitializeComponent, which must run
 * first because ApplyTheme works on _PropertyGrid.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using BrireDex.Theme;

namespace MeterFramework.Gui
{
    public partial class PropertiesPanel : DockContent
    {
        #region Fields
        /// <summary>
        /// Created together with the panel and exposed only through a read-only property, so
        /// callers configure this instance instead of replacing it, and the handlers subscribed in
        /// the constructor stay attached.
        /// </summary>
        GuiConnector <GuiMeasurement> _Connector = new GuiConnector <GuiMeasurement>();
        #endregion Fields

        public PropertiesPanel()
        {
            InitializeComponent();
            this.Icon = DefaultIcon;
            this.Theme = DefaultTheme;
            _Connector.AfterConnectionChanged += new GuiConnector.DelegateOnConnectionChanged(this.Connector_OnConnectionChanged);
            _Connector.OnGuiUnitChanged += new GuiConnector.DelegateOnGuiUnitChanged(this.Connector_OnGuiUnitChanged);
        }

        #region Public Properties
        public GuiConnector <GuiMeasurement> Connector
        {
            get
            {
                return _Connector;
            }
        }

        public PropertyGrid PropertyGrid
        {
            get
            {
                return _PropertyGrid;
            }
        }

        #endregion Public Properties

        #region Private And Protected Methods
        protected void Connector_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // The first branch covers only messages about the object already shown. A Selected
            // message for that same object therefore lands here and does nothing, because it is
            // neither SettingsChanged nor CoreChanged.
            if (_PropertyGrid.SelectedObject != null && msg.Source == _PropertyGrid.SelectedObject && msg.ChangeType != EnumGuiUnitChangeType.Unselected)
            {
                // A settings change may rename the unit, so the caption is rebuilt before the
                // refresh; a core change only redraws the values.
                if (msg.ChangeType == EnumGuiUnitChangeType.SettingsChanged)
                {
                    UpdatePropertyGridCaption();
                }
                if (msg.ChangeType == EnumGuiUnitChangeType.SettingsChanged || msg.ChangeType == EnumGuiUnitChangeType.CoreChanged)
                {
                    _PropertyGrid.Refresh();
                }
            }
            else if (msg.ChangeType == EnumGuiUnitChangeType.Unselected)
            {
                // Unselected clears the grid whatever the message source is, since the else-if is
                // reached for any Unselected message.
                _PropertyGrid.SelectedObject = null;
                UpdatePropertyGridCaption();
            }
            else if (msg.ChangeType == EnumGuiUnitChangeType.Selected)
            {
                Init();
            }
        }

        protected void Connector_OnConnectionChanged(object sender)
        {
            Init();
        }

        /// <summary>
        /// Reads the selection afresh from the connector rather than from the message, and rewrites
        /// the caption on both paths, so an invalid connector leaves an empty grid and a bare
        /// caption.
        /// </summary>
        private void Init()
        {

            if (_Connector.IsValid)
            {
                _PropertyGrid.SelectedObject = _Connector.Instance.SelectedGuiUnit;
                _PropertyGrid.ExpandAllGridItems();
            }
            else
            {
                _PropertyGrid.SelectedObject = null;
            }
            UpdatePropertyGridCaption();
        }
        private void UpdatePropertyGridCaption()
        {
            // The caption is reset to the prefix on every call so repeated updates do not pile
            // names up; with a unit named Meter1 the result is the prefix followed by Meter1.
            this.Text = "Свойства: ";
            if (_Connector.IsValid && _Connector.Instance.SelectedGuiUnit != null)
            {
                this.Text = this.Text + _Connector.Instance.SelectedGuiUnit.Name;
            }
        }

        #endregion Private And Protected Methods


        #region Public Static Methods

        public ThemeV3 Theme
        {
            get
            {
                return _Theme;
            }
            set
            {
                // The new theme is applied at once; the grid does not re-read it later.
                _Theme = value;
                ApplyTheme();
            }
        }
        /// <summary>
        /// Needs nodes named BackColor, ForeColor, ViewForeColor, LineColor and Font, the same keys
        /// CreateDefaultTheme adds. The help area reuses the view's back and fore colors.
        /// </summary>
        private void ApplyTheme()
        {
            _PropertyGrid.BackColor = _Theme.Node<ThemeColorV3>("BackColor").Color;
            _PropertyGrid.CategoryForeColor = _Theme.Node<ThemeColorV3>("ForeColor").Color;
            _PropertyGrid.HelpBackColor = _PropertyGrid.BackColor;
            _PropertyGrid.ViewBackColor = _PropertyGrid.BackColor;
            _PropertyGrid.ViewForeColor = _Theme.Node<ThemeColorV3>("ViewForeColor").Color;
            _PropertyGrid.HelpForeColor = _PropertyGrid.ViewForeColor;
            _PropertyGrid.LineColor = _Theme.Node<ThemeColorV3>("LineColor").Color;
            _PropertyGrid.Font = _Theme.Node<ThemeFontV3>("Font").Descriptor.Create();
        }

        /// <summary>
        /// Built from system colors so the default follows the Windows color scheme; its five keys
        /// match those ApplyTheme reads and ThemeLocalization names.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 theme = new ThemeV3();
            theme.Add("BackColor", new ThemeColorV3(SystemColors.Window));
            theme.Add("ForeColor", new ThemeColorV3(SystemColors.WindowText));
            theme.Add("ViewForeColor", new ThemeColorV3(SystemColors.WindowText));
            theme.Add("LineColor", new ThemeColorV3(SystemColors.InactiveBorder));
            theme.Add("Font", new ThemeFontV3("Microsoft Sans Serif", 9f));
            return theme;
        }
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // Built lazily on first access and then reused, giving English and Russian display
                // names for each theme key.
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.Add("BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.Add("ForeColor", new ThemeLocalization("en", "Header color", "ru", "Цвет заголовков"));
                    _themeLocalization.Add("ViewForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
                    _themeLocalization.Add("LineColor", new ThemeLocalization("en", "Line color", "ru", "Цвет линий"));
                    _themeLocalization.Add("Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                }
                return _themeLocalization;
            }
        }

        #endregion Public Static Methods


        #region Fields
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        private static ThemeLocalization _themeLocalization = null;
        private ThemeV3 _Theme;
        #endregion Fields

        #region Public Static Properties

        public static ThemeV3 DefaultTheme
        {
            get
            {
                // Returns a Clone rather than the stored object, so each panel gets its own
                // ThemeV3 instance to change.
                return (ThemeV3)_defaultTheme.Clone();
            }
            set
            {
                // Null restores a freshly built default. Any other value passes through
                // ValreNor.BaseTreeNode.Validate against the current default before replacing it.
                // Panels already created keep the theme they received.
                if (_defaultTheme == value) return;
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                }
                else
                {
                    ValreNor.BaseTreeNode.Validate(_defaultTheme, value, true, true);
                    _defaultTheme = value;
                }
            }
        }

        /// <summary>
        /// Read in the constructor, so it must be set before panels are created to take effect.
        /// </summary>
        public static Icon DefaultIcon { get; set; }

        #endregion Public Static Properties

        private void PropertiesPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While docked in a DockPanel, closing is left to the docking library. Otherwise, with
            // HideOnClose set as in InitializeComponent, the window is hidden and the close
            // cancelled, so the instance and its connector handlers survive.
            if (this.DockPanel != null) return;
            if (this.HideOnClose)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }
        #region Windows Forms Designer

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">A value indicating whether a managed resource should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Windows Forms Designer
        //It can be modified using the Windows Forms Designer.  
        //Do not modify it using the code editor.
        private PropertyGrid _PropertyGrid;

        /// <summary>
        /// The grid fills the whole panel; the caption stays the plain title until
        /// UpdatePropertyGridCaption first runs.
        /// </summary>
        private void InitializeComponent()
        {
            this._PropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            this._PropertyGrid.CategoryForeColor = System.Drawing.Color.Empty;
            this._PropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PropertyGrid.Location = new System.Drawing.Point(0, 0);
            this._PropertyGrid.Name = "_PropertyGrid";
            this._PropertyGrid.Size = new System.Drawing.Size(258, 388);
            this._PropertyGrid.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(258, 388);
            this.Controls.Add(this._PropertyGrid);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft) | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.HideOnClose = true;
            this.Name = "PropertiesPanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Свойства";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertiesPanel_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
