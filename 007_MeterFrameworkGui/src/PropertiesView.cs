/*
 * Shows the connector's selected GUI unit in a themed, dockable PropertyGrid and keeps it up to
 * date. Connection and unit events either change what the grid shows or ask for a repaint. Repaint
 * requests are merged through _needRefresh under _refreshLock. Only the first request schedules
 * RefreshPropertyGrid; it waits _deferTime, then does one full or light refresh. A static default
 * theme is cloned into each panel, and closing a panel that is outside a dock manager hides it
 * instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using MeterFramework.Core;
using ValreNor;
using BrireDex.Theme;

namespace MeterFramework.Gui
{
    public partial class PropertiesView : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        public PropertiesView()
        {
            // Must run first, because the Theme setter below writes to _PropertyGrid, which
            // InitializeComponent creates.
            InitializeComponent();
            if (this.DesignMode == false)
            {
                Icon = DefaultIcon;
                // DefaultTheme returns a Clone of the shared default, so changing this panel's
                // theme goes through its own instance.
                Theme = DefaultTheme;
                // Outside the designer these two subscriptions are the only paths that change
                // which object the grid shows.
                _connector.AfterConnectionChanged += Connector_OnConnectionChanged;
                _connector.OnGuiUnitChanged += Connector_OnGuiUnitChanged;
            }
        }

        #region Arguments
        //******************************************************************
        private readonly GuiConnector<GuiMeasurement> _connector = new GuiConnector<GuiMeasurement>();
        public GuiConnector<GuiMeasurement> Connector
        {
            get { return _connector; }
        }

        /// <summary>
        /// Delay in milliseconds before a scheduled refresh runs, so a burst of change events costs
        /// one repaint.
        /// </summary>
        private int _deferTime = 200;
        /// <summary>
        /// Not means no refresh is scheduled; a pending Light can be raised to Full but never
        /// lowered.
        /// </summary>
        private volatile RefreshType _needRefresh = RefreshType.Not;
        /// <summary>
        /// Full rebuilds the grid through PropertyGrid.Refresh; Light only redraws the rows and
        /// re-evaluates the command links.
        /// </summary>
        private enum RefreshType
        {
            Full,
            Light,
            Not,
        }
        /// <summary>
        /// Guards the read-and-set of _needRefresh shared by InvalidatePropertyGrid and
        /// RefreshPropertyGrid.
        /// </summary>
        private object _refreshLock = new object();
        //******************************************************************
        #endregion

        #region GUI
        //******************************************************************
        public PropertyGrid PropertyGrid
        {
            get { return _PropertyGrid; }
        }
        //******************************************************************
        //Состояние компонентов визуального интерфейса
        protected void Connector_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            //Изменение выбранного узла
            if (_PropertyGrid.SelectedObject != null && msg.SourceUnit == _PropertyGrid.SelectedObject)
            {
                //Изменены настройки
                if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
                {
                    // The caption is rebuilt from SelectedGuiUnit.Name.
                    UpdatePropertyGridCaption();
                }
                if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
                {
                    InvalidatePropertyGrid(true);
                }
                //Пришли новые параметры прибора
                if (msg.Value == EnumGuiUnitChangeType.CoreChanged)
                {
                    // A core change that only touched outputs gets a light refresh; any other core
                    // change type gets a full one.
                    InvalidatePropertyGrid(msg.CoreUnitChangedArgs.ChangeType != EnumCoreUnitChangeType.OutputsChanged);
                }
                //Изменен рабочий режим
                if (msg.Value == EnumGuiUnitChangeType.StateChanged)
                {
                    InvalidatePropertyGrid(false);
                }
            }
            else
            {
                //Изменения не выбранного узла
                if (msg.Value == EnumGuiUnitChangeType.Unselected)
                {
                    // Reached when the message is for some other unit or nothing is selected, so
                    // an Unselected message clears the grid.
                    _PropertyGrid.SelectedObject = null;
                    UpdatePropertyGridCaption();
                }
                //Выбор узла
                if (msg.Value == EnumGuiUnitChangeType.Selected)
                {
                    // Init shows the connector's SelectedGuiUnit, not msg.SourceUnit.
                    Init();
                }
            }
        }
        /// <summary>
        /// Example within 200 ms: Light schedules one refresh, and a later Full only upgrades it,
        /// so one full refresh runs. Full followed by Light stays Full.
        /// </summary>
        private void InvalidatePropertyGrid(bool full)
        {
            lock (_refreshLock)
            {
                if (_needRefresh == RefreshType.Not)
                {
                    _needRefresh = full ? RefreshType.Full : RefreshType.Light;
                    // Runs only when nothing is pending, so at most one RefreshPropertyGrid call
                    // waits at a time.
                    this._PropertyGrid.AsyncInvoke(() => RefreshPropertyGrid());
                }
                else if (full)
                {
                    _needRefresh = RefreshType.Full;
                }
            }
        }

        private async void RefreshPropertyGrid()
        {
            await Task.Delay(_deferTime);   // waiting for another possible invocations

            RefreshType type;
            lock (_refreshLock)
            {
                type = _needRefresh;
                // Reset before refreshing, so a request made during the repaint schedules a new
                // refresh instead of being lost.
                _needRefresh = RefreshType.Not;
            }

            if (type == RefreshType.Full)
            {
                PropertyGrid.Refresh();
            }
            else if (type == RefreshType.Light)
            {
                RefreshPropertyGrid_Properties();
                RefreshPropertyGrid_Commands();
            }
        }

        private void RefreshPropertyGrid_Properties()
        {
            // GetType() is required, because System.Windows.Forms.PropertyGridInternal.GridView is private
            // Mono's PropertyGrid has no such field: there the whole grid is refreshed instead.
            object gridView = this._PropertyGrid.GetType().GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this._PropertyGrid);
            if (gridView == null)
            {
                this._PropertyGrid.Refresh();
                return;
            }
            // Calls the grid view's public parameterless Refresh, which redraws the rows without
            // the full PropertyGrid.Refresh.
            gridView.GetType().GetMethod("Refresh", BindingFlags.Instance | BindingFlags.Public, null, CallingConventions.Any, new Type[0], null).Invoke(gridView, null);
        }

        private void RefreshPropertyGrid_Commands()
        {
            // DisplayHotCommands is private and takes no parameters. It re-evaluates the command
            // links shown under the grid.
            // Mono's PropertyGrid has no such method, and nothing to re-evaluate.
            this._PropertyGrid.GetType().GetMethod("DisplayHotCommands", BindingFlags.Instance | BindingFlags.NonPublic, null, CallingConventions.Any, new Type[0], null)?.Invoke(this._PropertyGrid, null);
        }

        protected void Connector_OnConnectionChanged(object sender)
        {
            // A new or lost connection means the selection must be read again.
            Init();
        }

        private void Init()
        {
            if (_connector.IsValid)
            {
                _PropertyGrid.SelectedObject = _connector.Instance.SelectedGuiUnit;
                // Every category and nested item of the new object starts expanded.
                _PropertyGrid.ExpandAllGridItems();
            }
            else
            {
                // Without a valid connector there is no selected unit to show.
                _PropertyGrid.SelectedObject = null;
            }
            UpdatePropertyGridCaption();
        }

        private void UpdatePropertyGridCaption()
        {
            // The ?? keeps Text a string if the resource is missing; the unit name is appended
            // directly, with no separator added here.
            this.Text = GuiResources.PropertiesView_UpdatePropertyGridCaption_Properties ?? "";
            if (_connector.IsValid)
            {
                if (_connector.Instance.SelectedGuiUnit != null)
                {
                    this.Text = this.Text + _connector.Instance.SelectedGuiUnit.Name;
                }
            }
        }
        //******************************************************************
        #endregion

        #region PropertiesPanelTheme
        //******************************************************************
        private ThemeV3 _Theme = null;
        /// <summary>
        /// Setting applies the theme at once; ApplyTheme reads the nodes BackColor, ForeColor,
        /// ViewForeColor, LineColor and Font, the keys CreateDefaultTheme adds.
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

        private void ApplyTheme()
        {
            _PropertyGrid.BackColor = _Theme.Node<ThemeColorV3>("BackColor").Color;
            _PropertyGrid.CategoryForeColor = _Theme.Node<ThemeColorV3>("ForeColor").Color;
            // Help and view backgrounds follow BackColor and help text follows ViewForeColor, so
            // five theme nodes drive eight grid settings.
            _PropertyGrid.HelpBackColor = _PropertyGrid.BackColor;
            _PropertyGrid.ViewBackColor = _PropertyGrid.BackColor;
            _PropertyGrid.ViewForeColor = _Theme.Node<ThemeColorV3>("ViewForeColor").Color;
            _PropertyGrid.HelpForeColor = _PropertyGrid.ViewForeColor;
            _PropertyGrid.LineColor = _Theme.Node<ThemeColorV3>("LineColor").Color;
            // A new Font object is created from the descriptor on each apply.
            _PropertyGrid.Font = _Theme.Node<ThemeFontV3>("Font").Descriptor.Create();
        }

        /// <summary>
        /// The colors come from SystemColors, so the default follows the current Windows color
        /// scheme.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 t = new ThemeV3();

            t.Add("BackColor", new ThemeColorV3(System.Drawing.SystemColors.Window));
            t.Add("ForeColor", new ThemeColorV3(System.Drawing.SystemColors.WindowText));
            t.Add("ViewForeColor", new ThemeColorV3(System.Drawing.SystemColors.WindowText));
            t.Add("LineColor", new ThemeColorV3(System.Drawing.SystemColors.InactiveBorder));
            t.Add("Font", new ThemeFontV3("Microsoft Sans Serif", 9.0f));


            return t;
        }

        private static ThemeLocalization _themeLocalization = null;
        /// <summary>
        /// Created on first read; its keys match the theme node names and give an English and a
        /// Russian display name for each.
        /// </summary>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // initialization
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
        //******************************************************************
        #endregion

        #region Default view
        //******************************************************************
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        public static ThemeV3 DefaultTheme
        {
            get
            {
                // Callers get a copy, so changing a returned theme leaves the shared default as it
                // was.
                return (ThemeV3)_defaultTheme.Clone();
            }

            set
            {
                if (_defaultTheme == value) { return; }

                if (value == null)
                {
                    // Assigning null restores the built-in default.
                    _defaultTheme = CreateDefaultTheme();
                }
                else
                {
                    // The new theme is checked with BaseTreeNode.Validate against the current
                    // default before it replaces it. Panels already created keep their themes.
                    ValreNor.BaseTreeNode.Validate(_defaultTheme, value, true, true);
                    _defaultTheme = value;
                }
            }
        }

        /// <summary>
        /// Read once, in each panel's constructor, so a change affects only panels created
        /// afterwards.
        /// </summary>
        public static System.Drawing.Icon DefaultIcon { get; set; }
        //******************************************************************
        #endregion

        #region Closing & Disposing & Moving
        //******************************************************************
        private void PropertiesPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // hides the Panel, if it is not a part of docking manager
            if (this.DockPanel == null)
            {
                // Hiding keeps this object alive, so the same panel can be shown again.
                if (this.HideOnClose)
                {
                    this.Visible = false;
                    e.Cancel = true;    // takes effect only if the content is a part of docking manager
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // components holds the designer-created parts; _PropertyGrid is in Controls,
                    // so base.Dispose disposes it.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        //******************************************************************
        #endregion
    }
}
