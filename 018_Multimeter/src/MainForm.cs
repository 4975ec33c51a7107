/*
 * Main window of a four-channel meter reader. It has two voltage boxes and two current boxes,
 * filled from a measurement object whose display event calls DisplayData; DisplayData smooths each
 * input's new samples and clips them to that input's limits. Window layout, box visibility, digit
 * counts, current ranges and the network address live in the application settings:
 * SaveUserSettings copies the UI into them, ApplyUserSettings copies them back, and XML templates
 * are those same settings written out, or read in and then applied. Load creates the measurement,
 * Shown starts it, and FormClosing stops, saves and disposes it, so every device access in between
 * relies on that order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ValreNor;
using ValreNor.DockExtension;
using ValreNor.IO;
using ValreNor.Transport;
using ValreNor.Xml;
using MeterFramework.Gui;
using MeterFramework.Core.Helpers;
using MeterFramework.Core;
using System.Net;
using Multimeter.Properties;
using Altalia.Signals;
using MeterFramework.Core.Signal;

namespace Multimeter
{
    /// <summary>
    /// MainForm.
    /// </summary>
    public partial class MainForm : Form, IXmlWritable, IXmlReadable
    {
        #region Constants

        /// <summary>
        /// Length kept in the recent-templates list; AddLastTemplateToSettings trims the list to
        /// this count after each successful open or save.
        /// </summary>
        private const int MAX_RECENT_MEASUREMENTS = 7;

        #endregion

        #region Fields

        /// <summary>
        /// Recent template files, the same object as settings.RecentTemplates, so any change is
        /// persisted together with the settings; its LastDir seeds the save dialog's starting
        /// folder.
        /// </summary>
        private ValreNor.RecentFilesSettings _RecentTemplates;

        /// <summary>
        /// Weight given to the previous reading in Filter, loaded from settings.FilterFactor by
        /// ApplyUserSettings; a value closer to 1 makes readings steadier and slower to follow
        /// changes.
        /// </summary>
        private double _filterFactor;

        // проверка на изменения
        private bool _ipChanged;
        /// <summary>
        /// Set by the text boxes' TextChanged and cleared when the address submenu closes, so on
        /// close the device is only updated for a field edited since the submenu last closed.
        /// </summary>
        private bool _portChanged;
        // данные для вывода
        DataSample[] _data = new DataSample[] { };

        #endregion

        #region Member Variables

        /// <summary>
        /// Holder of the active MultimeterMeasurement; IsValid is checked before device access in
        /// the network, connection and port handlers, and Dispose empties it when a measurement is
        /// replaced or the form closes.
        /// </summary>
        public GuiConnector<MultimeterMeasurement> CurrentMeasurement { get; } = new GuiConnector<MultimeterMeasurement>();
        #endregion

        #region Member Functions

        #region Initialization

        /// <summary>
        /// Builds the controls, then localizes unit labels, links menu items to their boxes through
        /// Tag, makes boxes draggable by their grips and fills the connection-type list; no
        /// measurement exists yet, it is created in MainForm_Load.
        /// </summary>
        public MainForm()
        {
            #region Upgrade user settings

            var settings = Settings.Default;
            try
            {
                // Upgrade imports previously stored user values only while the
                // NeedUpgradeUserSettings flag is set; clearing the flag stops it on later starts,
                // and a failure is only logged so the form still opens.
                if (settings.NeedUpgradeUserSettings)
                {
                    settings.Upgrade();
                    settings.NeedUpgradeUserSettings = false;
                }
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
            }

            #endregion

            // Инициализация компонентов
            // панели и меню для вывода
            InitializeComponent();

            // Range and unit texts from the designer are replaced with resource strings so they
            // follow the UI language; Range1 of the current boxes is rewritten again by
            // DisplayState once the device type is known.
            _boxV1.Range0 = @"±30 " + Resources.Units_V;
            _boxV1.Units = Resources.Units_V;
            _boxV2.Range0 = @"±30 " + Resources.Units_V;
            _boxV2.Units = Resources.Units_V;
            _boxA1.Range0 = @"±1 " + Resources.Units_A;
            _boxA1.Range1 = @"±1 " + Resources.Units_mA;
            _boxA1.Units = Resources.Units_A;
            _boxA2.Range0 = @"±1 " + Resources.Units_A;
            _boxA2.Range1 = @"±1 " + Resources.Units_mA;
            _boxA2.Units = Resources.Units_A;

            // чтобы меню не закрывались при щелчке по ним
            _menuItemInputs.DropDown.Closing += DropDown_Closing;
            // подключить панети к пукнтам меню
            _menuItemA1.Tag = _boxA1;
            _menuItemA2.Tag = _boxA2;
            _menuItemV1.Tag = _boxV1;
            _menuItemV2.Tag = _boxV2;
            // The zero-setting items point at the same boxes as the input items, so
            // _menuItemSetZero_Click can serve all four items with one handler.
            _menuItemSetZeroA1.Tag = _boxA1;
            _menuItemSetZeroA2.Tag = _boxA2;
            _menuItemSetZeroV1.Tag = _boxV1;
            _menuItemSetZeroV2.Tag = _boxV2;

            // Falls back to an empty list when no recent templates are stored; the new list goes into
            // the settings, so it is saved on exit.
            _RecentTemplates = settings.RecentTemplates ?? (settings.RecentTemplates = new RecentFilesSettings());

            // Lets the form refresh its title and current-range labels when the device reports a
            // settings change.
            CurrentMeasurement.OnGuiUnitChanged += CurrentMeasurement_OnGuiUnitChanged;

            // захватываем мышкой только грипы (полоску заголовка)
            new Floaty(_dockingContainer.DockingInterface, _boxV1.Control, _boxV1.Grip).FixedSize = true;
            new Floaty(_dockingContainer.DockingInterface, _boxV2.Control, _boxV2.Grip).FixedSize = false;
            new Floaty(_dockingContainer.DockingInterface, _boxA1.Control, _boxA1.Grip).FixedSize = false;
            new Floaty(_dockingContainer.DockingInterface, _boxA2.Control, _boxA2.Grip).FixedSize = false;

            // тип подключения
            _menuItemConnectionType.Items.Add(TypeProtocol.TCP);
            // Item order matters: SelectedIndex 0 below picks TCP, and setting it already raises
            // SelectedIndexChanged, which at this point only enables the address menu and hides
            // the port list because no measurement exists yet.
            _menuItemConnectionType.Items.Add(TypeProtocol.FTDI);
            // настроить ToolStripComboBox
            _menuItemConnectionType.SelectedIndex = 0;
            // определяем событие форматирования
            _menuItemConnectionType.ComboBox.Format += ComboBox_Format;
            // With formatting enabled the combo box shows the texts chosen in ComboBox_Format
            // instead of the enum names.
            _menuItemConnectionType.ComboBox.FormattingEnabled = true;
        }

        /// <summary>
        /// Определить внешний вид комбобоксов
        /// </summary>
        private void ComboBox_Format(object sender, ListControlConvertEventArgs e)
        {
            // Each list item is a boxed TypeProtocol; any other value keeps the default text.
            switch ((TypeProtocol)e.ListItem)
            {
                case TypeProtocol.TCP:
                    e.Value = @"Ethernet";
                    break;

                case TypeProtocol.FTDI:
                    e.Value = @"USB";
                    break;
            }
        }

        /// <summary>
        /// Перехватить событие закрытия меню
        /// </summary>
        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // если щелкнули по элементу меню, не закрывать меню
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
        }

        /// <summary>
        /// Shows the about box modally; the using block disposes it after it closes.
        /// </summary>
        private void _MenuItemAbout_Click(object sender, EventArgs e)
        {
            using (var ab = new FormAbout())
            {
                ab.ShowDialog(this);
            }
        }

        /// <summary>
        /// Обработчик событий смены режима измерения
        /// </summary>
        protected void CurrentMeasurement_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // Only settings changes coming from the current multimeter trigger a refresh;
            // DisplayState switches to the UI thread itself if the event arrives on another
            // thread.
            if (ReferenceEquals(msg.Source, CurrentMeasurement.Instance.Multimeter) && msg.Value == EnumGuiUnitChangeType.SettingsChanged)
            {
                DisplayState();
            }
        }

        #endregion

        #region Template Files

        /// <summary>
        /// Folder under the user's Personal (Documents) folder, handed to
        /// MultimeterMeasurement.New; this method only builds the path.
        /// </summary>
        public string GetWorkspace()
        {
            var workspace = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                @"Multimeter workspace");
            return workspace;
        }

        /// <summary>
        /// Создание нового измерения
        /// удаление старого
        /// </summary>
        private void CreateNewMeasurement()
        {
            // stop old, create new
            try
            {
                // The previous measurement is disposed before the new one is made; on any failure
                // the holder is disposed again, so it is left empty rather than half set up.
                CurrentMeasurement.Dispose();
                string workspace = GetWorkspace();
                CurrentMeasurement.Instance = MultimeterMeasurement.New(workspace);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError(
                    Resources.NewMeasurement,
                    Resources.MainForm_MsgBox_CreateNewMeasFailed, ex,
                    Resources.MainForm_MsgBox_TryGetHelp);
                CurrentMeasurement.Dispose();
                return;
            }
            // activate main page
            try
            {
                // Selecting the GUI unit is a separate step; if it throws, the just-created
                // measurement is discarded too.
                CurrentMeasurement.GuiUnit.Select();
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError(
                    Resources.NewMeasurement,
                    Resources.MainForm_MsgBox_CreateNewMeasFailed, ex,
                    Resources.MainForm_MsgBox_TryGetHelp);
                CurrentMeasurement.Dispose();
            }
        }


        /// <summary>
        /// Wraps OpenTemplate so errors from the dialog, from XML loading or from applying settings
        /// are logged and shown instead of escaping the click handler.
        /// </summary>
        private void _menuItemOpenTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                OpenTemplate();
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError(
                    Resources.Error,
                    Resources.MainForm_MsgBox_OpenSettingsFailed, ex,
                    Resources.MainForm_MsgBox_TryGetHelp);
            }
        }

        // P3.17 - открытие templates
        private void OpenTemplate()
        {
            // OpenTemplate(string) runs before the file is recorded, so a file that fails to load
            // throws past AddLastTemplateToSettings and never enters the recent list.
            using (var browse = new OpenFileDialog())
            {
                browse.AddExtension = true;
                browse.AutoUpgradeEnabled = true;
                browse.CheckFileExists = true;
                browse.CheckPathExists = true;
                browse.DefaultExt = @"mms";
                browse.Filter = Resources.MainForm_OpenDlg_Filter;
                browse.FilterIndex = 0;
                browse.ShowHelp = false;
                browse.Title = Resources.MainForm_OpenDlg_Title;
                browse.ValidateNames = true;
                browse.Multiselect = false;

                if (browse.ShowDialog() == DialogResult.OK)
                {
                    OpenTemplate(browse.FileName);
                    AddLastTemplateToSettings(browse.FileName);
                }
            }
        }

        /// <summary>
        /// Same pattern as opening: any exception from the dialog, from building the XML or from
        /// writing the file is logged and shown.
        /// </summary>
        private void _menuItemSaveTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                SaveTemplate();
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError(
                    Resources.Error,
                    Resources.MainForm_MsgBox_SaveSettingsFailed, ex,
                    Resources.MainForm_MsgBox_TryGetHelp);
            }
        }

        // P3.17 - сохранение templates
        private void SaveTemplate()
        {
            using (var browse = new SaveFileDialog())
            {
                browse.AddExtension = true;
                browse.AutoUpgradeEnabled = true;
                browse.CheckFileExists = false;
                browse.CheckPathExists = true;
                browse.CreatePrompt = false;
                browse.DefaultExt = @"mms";
                browse.Filter = Resources.MainForm_OpenDlg_Filter;
                browse.FilterIndex = 0;
                browse.OverwritePrompt = true;
                browse.ShowHelp = false;
                browse.Title = Resources.MainForm_SaveDlg_Title;
                browse.ValidateNames = true;
                // Starts in the folder of the recent templates, passed through
                // FileLib.GetExistedDir before use.
                browse.InitialDirectory = FileLib.GetExistedDir(_RecentTemplates.LastDir);
                browse.FileName = Resources.MainForm_SaveDlg_DefFileName;

                if (browse.ShowDialog() == DialogResult.OK)
                {
                    SaveTemplate(browse.FileName);
                    AddLastTemplateToSettings(browse.FileName);
                }
            }
        }



        // P3.17 - открытие templates
        private void OpenTemplate(string fileName)
        {
            // грузим
            var xml = XMLLib.LoadXmlFromFile(fileName, true);
            // применяем
            ReadFromXml(xml.DocumentElement, null);
        }

        // P3.17 - сохранение templates
        private void SaveTemplate(string fileName)
        {
            // создаем и заполняем
            var xml = XMLLib.CreateEmptyXml();
            // WriteToXml first stores the current UI into Settings, so the file reflects what is
            // on screen, not only what was last saved.
            WriteToXml(xml.DocumentElement);
            // сохраняем
            XMLLib.SaveXmlToFile(xml, fileName, true);
        }

        #endregion

        #region Read and Write Xml

        /// <summary>
        /// Запись темплейта в XML
        /// </summary>
        public void WriteToXml(XmlNode dest)
        {
            // Refreshes Settings from the controls so the values written below are current; this
            // also writes the settings file to disk.
            SaveUserSettings();
            // The element names are the keys ReadFromXml looks up; the connection type and
            // FilterFactor are not written, so loading a template leaves them unchanged.
            Settings settings = Settings.Default;

            // записываем в том порядке, как в Settings
            XMLLib.AddXmlNode(dest, @"IPAddress", settings.IPAddress);
            XMLLib.AddXmlNode(dest, @"Port", settings.Port);
            XMLLib.AddXmlNode(dest, @"V1Visible", settings.V1Visible);
            XMLLib.AddXmlNode(dest, @"V2Visible", settings.V2Visible);
            XMLLib.AddXmlNode(dest, @"A1Visible", settings.A1Visible);
            XMLLib.AddXmlNode(dest, @"A2Visible", settings.A2Visible);
            XMLLib.AddXmlNode(dest, @"VDigitCount", settings.VDigitCount);
            XMLLib.AddXmlNode(dest, @"ADigitCount", settings.ADigitCount);
            XMLLib.AddXmlNode(dest, @"WindowState", settings.FormMain_WindowState);
            XMLLib.AddXmlNode(dest, @"Location", settings.FormMain_Location);
            XMLLib.AddXmlNode(dest, @"Size", settings.FormMain_Size);
            XMLLib.AddXmlNode(dest, @"A1Range", settings.A1Range_Code);
            XMLLib.AddXmlNode(dest, @"A2Range", settings.A2Range_Code);
            XMLLib.AddXmlNode(dest, @"A1ZPos", settings.A1ZPos);
            XMLLib.AddXmlNode(dest, @"A2ZPos", settings.A2ZPos);
            XMLLib.AddXmlNode(dest, @"V1ZPos", settings.V1ZPos);
            XMLLib.AddXmlNode(dest, @"V2ZPos", settings.V2ZPos);
        }

        /// <summary>
        /// Чтение темплейта из XML
        /// </summary>
        public void ReadFromXml(XmlNode src, string version)
        {
            // Every element is optional: a missing one leaves that setting at its current value,
            // so partial templates still load; the version argument is not consulted.
            Settings settings = Settings.Default;
            XmlNode node;

            // читаем в том порядке, как в WriteToXml
            node = XMLLib.GetXmlNode(src, "IPAddress");
            if (node != null)
            {
                settings.IPAddress = XMLLib.NodeToString(node);
            }
            node = XMLLib.GetXmlNode(src, "Port");
            if (node != null)
            {
                settings.Port = XMLLib.NodeToString(node);
            }
            node = XMLLib.GetXmlNode(src, "V1Visible");
            if (node != null)
            {
                settings.V1Visible = XMLLib.NodeToBool(node);
            }
            node = XMLLib.GetXmlNode(src, "V2Visible");
            if (node != null)
            {
                settings.V2Visible = XMLLib.NodeToBool(node);
            }
            node = XMLLib.GetXmlNode(src, "A1Visible");
            if (node != null)
            {
                settings.A1Visible = XMLLib.NodeToBool(node);
            }
            node = XMLLib.GetXmlNode(src, "A2Visible");
            if (node != null)
            {
                settings.A2Visible = XMLLib.NodeToBool(node);
            }
            node = XMLLib.GetXmlNode(src, "VDigitCount");
            if (node != null)
            {
                settings.VDigitCount = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "ADigitCount");
            if (node != null)
            {
                settings.ADigitCount = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "WindowState");
            if (node != null)
            {
                // NodeToEnum is given Normal as the default for this window-state element.
                settings.FormMain_WindowState =
                    (FormWindowState)XMLLib.NodeToEnum(node, FormWindowState.Normal);
            }
            node = XMLLib.GetXmlNode(src, "Location");
            if (node != null)
            {
                settings.FormMain_Location = XMLLib.NodeToPoint(node);
            }
            node = XMLLib.GetXmlNode(src, "Size");
            if (node != null)
            {
                settings.FormMain_Size = XMLLib.NodeToSize(node);
            }
            node = XMLLib.GetXmlNode(src, "A1Range");
            if (node != null)
            {
                // These codes are DisplayBox ActiveRange indices as saved by SaveUserSettings, not
                // device range codes.
                settings.A1Range_Code = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "A2Range");
            if (node != null)
            {
                settings.A2Range_Code = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "A1ZPos");
            if (node != null)
            {
                // A z-position of -1 marks a box that was floating when saved; ApplyUserSettings
                // skips such values.
                settings.A1ZPos = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "A2ZPos");
            if (node != null)
            {
                settings.A2ZPos = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "V1ZPos");
            if (node != null)
            {
                settings.V1ZPos = XMLLib.NodeToInt32(node);
            }
            node = XMLLib.GetXmlNode(src, "V2ZPos");
            if (node != null)
            {
                settings.V2ZPos = XMLLib.NodeToInt32(node);
            }

            // применяем загруженный template
            ApplyUserSettings();
        }

        #endregion

        #region Recent templates

        /// <summary>
        /// Добавление имени файла в последние использованные
        /// </summary>
        private void AddLastTemplateToSettings(string fileName)
        {
            // Adds the file, then cuts the list down to MAX_RECENT_MEASUREMENTS entries.
            _RecentTemplates.AddLastFile(fileName);
            _RecentTemplates.Trim(MAX_RECENT_MEASUREMENTS);
        }

        #endregion

        #region Events

        /// <summary>
        /// Загрузка главной формы
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The measurement must exist before ApplyUserSettings, because selecting the stored
            // connection type raises SelectedIndexChanged, which only passes the type to the
            // device while the measurement is valid.
            CreateNewMeasurement();
            CurrentMeasurement.Instance.MeasurementMode = EnumMeasurementMode.Oscilloscope;
            ApplyUserSettings();
            _menuItem6digitA.Visible = true;
            // The text boxes now hold the saved address, so the device receives it right away
            // instead of waiting for the address menu to close.
            SetIP(_menuTextBoxIP.Text);
            SetPort(_menuTextBoxPort.Text);
            // DisplayData is hooked last, after boxes and ranges are set up; FormClosing unhooks
            // it.
            CurrentMeasurement.Instance.OnDisplayData += DisplayData;
        }

        /// <summary>
        /// Сохранение текущих параметров
        /// панелей
        /// </summary>
        private void SaveUserSettings()
        {
            // заполняем
            Settings settings = Settings.Default;

            // save position and size of desktop form
            WindowsLib.SaveFormSettings(settings, this, "FormMain");

            // The combo box holds boxed TypeProtocol values, so the cast recovers the enum.
            settings.Connection = (TypeProtocol)_menuItemConnectionType.SelectedItem;

            settings.IPAddress = _menuTextBoxIP.Text;
            settings.Port = _menuTextBoxPort.Text;

            settings.V1Visible = _boxV1.Visible;
            settings.V2Visible = _boxV2.Visible;
            settings.A1Visible = _boxA1.Visible;
            settings.A2Visible = _boxA2.Visible;

            // V1 and V2, and A1 and A2, always get their digit count set together in this form, so
            // one box of each pair is stored.
            settings.VDigitCount = _boxV1.DigitCount;
            settings.ADigitCount = _boxA1.DigitCount;
            // ActiveRange is the box's range index, where 0 is the ampere range (Range0) and 1 the
            // milliampere range (Range1).
            settings.A1Range_Code = _boxA1.ActiveRange;
            settings.A2Range_Code = _boxA2.ActiveRange;

            // A box floating out of the container has no index there and is stored as -1.
            settings.A1ZPos = _dockingContainer.Controls.GetChildIndex(_boxA1, false);
            settings.A2ZPos = _dockingContainer.Controls.GetChildIndex(_boxA2, false);
            settings.V1ZPos = _dockingContainer.Controls.GetChildIndex(_boxV1, false);
            settings.V2ZPos = _dockingContainer.Controls.GetChildIndex(_boxV2, false);

            // Writes the settings file on every call, including each template save.
            Settings.Default.Save();
        }

        /// <summary>
        /// Примение текущих параметров
        /// панели
        /// вид таблицы
        /// Кнопки и выпадающие списки
        /// </summary>
        private void ApplyUserSettings()
        {
            // применяем
            Settings settings = Settings.Default;

            _menuTextBoxIP.Text = settings.IPAddress;
            _menuTextBoxPort.Text = settings.Port;

            _boxV1.Visible = settings.V1Visible;
            _boxV2.Visible = settings.V2Visible;
            _boxA1.Visible = settings.A1Visible;
            _boxA2.Visible = settings.A2Visible;

            // The filter factor only comes from settings and has no menu item. UpdateMenus then
            // syncs check marks with the visibility just set; a Checked change re-enters
            // _InputsMenuItem_CheckedChanged, which sets the same visibility and resizes the
            // window.
            _filterFactor = settings.FilterFactor;

            // обновляем состояние кнопок и выпадающих списков
            UpdateMenus();

            // Voltage boxes take the stored count as is; SetMenuDigitV marks no item if it lies
            // outside 2 to 5.
            _boxV1.DigitCount = settings.VDigitCount;
            _boxV2.DigitCount = settings.VDigitCount;
            SetMenuDigitV(settings.VDigitCount);

            var digitCnt = settings.ADigitCount;
            // Current digit counts above 6 drop to 5, so a stored 8 becomes 5, while 6 is kept
            // because the current menu has a 6-digit item.
            if (digitCnt > 6)
            {
                digitCnt = 5;
            }
            _boxA1.DigitCount = digitCnt;
            _boxA2.DigitCount = digitCnt;
            SetMenuDigitA(digitCnt);

            // Each SetChildIndex shifts the other boxes. The call order here, together with the
            // read order in SaveUserSettings, decides which z-order is restored. A box stored as
            // -1 (floating when saved) keeps its place.
            if (settings.A1ZPos >= 0)
                _dockingContainer.Controls.SetChildIndex(_boxA1, settings.A1ZPos);
            if (settings.A2ZPos >= 0)
                _dockingContainer.Controls.SetChildIndex(_boxA2, settings.A2ZPos);
            if (settings.V1ZPos >= 0)
                _dockingContainer.Controls.SetChildIndex(_boxV1, settings.V1ZPos);
            if (settings.V2ZPos >= 0)
                _dockingContainer.Controls.SetChildIndex(_boxV2, settings.V2ZPos);

            _boxA1.ActiveRange = settings.A1Range_Code;
            _boxA2.ActiveRange = settings.A2Range_Code;

            // применение запомненных параметров, если они есть
            _menuItemConnectionType.SelectedItem = (TypeProtocol)settings.Connection;

            // Window position, size and state are restored last, from the FormMain-prefixed values
            // that SaveFormSettings wrote.
            WindowsLib.ApplyFormSettings(settings, this, "FormMain", 690, 310);
        }

        /// <summary>
        /// Обновление панелей меню
        /// </summary>
        private void UpdateMenus()
        {
            // Each input's check mark follows its box, and zero-setting is offered only for
            // visible boxes.
            _menuItemV1.Checked = _boxV1.Visible;
            _menuItemSetZeroV1.Enabled = _boxV1.Visible;

            _menuItemV2.Checked = _boxV2.Visible;
            _menuItemSetZeroV2.Enabled = _boxV2.Visible;

            _menuItemA1.Checked = _boxA1.Visible;
            _menuItemSetZeroA1.Enabled = _boxA1.Visible;

            _menuItemA2.Checked = _boxA2.Visible;
            _menuItemSetZeroA2.Enabled = _boxA2.Visible;
        }

        /// <summary>
        /// Перед закрытием главной формы
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Acquisition stops and the display handler is removed before saving, so no new
            // samples reach the boxes during shutdown.
            CurrentMeasurement.Instance.Stop();
            CurrentMeasurement.Instance.OnDisplayData -= DisplayData;

            // сохранение параметров
            SaveUserSettings();

            // не стираем
            if (e.Cancel)
            {
                return;
            }

            // Reached only when closing is not cancelled; if it is cancelled, the measurement
            // stays stopped but is kept.
            CurrentMeasurement.Dispose();
        }

        /// <summary>
        /// После показа главной формы
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Acquisition starts only once the window is on screen, after Load has created the
            // measurement and applied settings.
            CurrentMeasurement.Instance.Start();
        }

        #endregion

        #region Display functions

        /// <summary>
        /// Отображение состояния мультиметра
        /// </summary>
        private void DisplayState()
        {
            // When called off the UI thread, BeginInvoke reposts this same method to the UI thread
            // and the current call returns at once.
            if (InvokeRequired)
            {
                MethodInvoker mi = DisplayState;
                BeginInvoke(mi);
                return;
            }

            // проверяем соединение
            var isValid = CurrentMeasurement.IsValid;
            // Without a valid measurement, or without a device in the Ready state, all boxes show
            // NaN and the title says the meter is not connected.
            if (!isValid)
            {
                DisplayNaN();
                Text = Resources.MainForm_MultimeterIsNotConnected;
                return;
            }

            var desk = CurrentMeasurement.Instance.Multimeter.Description;
            // проверяем описание
            if (desk.State != EnumSourceState.Ready)
            {
                DisplayNaN();
                Text = Resources.MainForm_MultimeterIsNotConnected;
                return;
            }

            // отображаем описание мультиметра
            Text = desk.Type + @" (" +
                Resources.Number + desk.Serial + @")";
            // The title shows device type and serial; the short type then picks the milliampere
            // range label, ±10 mA for B385 and ±1 mA for all others, matching the limits used in
            // GetIValue.
            var deviceType = GetShortType();

            if (deviceType == @"B385")
            {
                _boxA1.Range1 = @"±10 " + Resources.Units_mA;
                _boxA2.Range1 = @"±10 " + Resources.Units_mA;
            }
            // если это не B385
            else
            {
                _boxA1.Range1 = @"±1 " + Resources.Units_mA;
                _boxA2.Range1 = @"±1 " + Resources.Units_mA;
            }
        }

        /// <summary>
        /// Получить описание короткое описание последнего девайса
        /// </summary>
        private string GetShortType()
        {
            // проверяем состояние измерения
            var isValud = CurrentMeasurement.IsValid;
            // Returns an empty string when no ready device is known, so the B385 checks in
            // DisplayState and GetIValue simply do not match.
            if (!isValud)
            {
                return string.Empty;
            }

            // проверяем описание
            var desk = CurrentMeasurement.Instance.Multimeter.Description;
            if (desk.State != EnumSourceState.Ready)
            {
                return string.Empty;
            }

            // отображаем описание мультиметра
            return desk.ShortType;
        }

        /// <summary>
        /// Отображение не определенных значений
        /// </summary>
        private void DisplayNaN()
        {
            // NaN is the boxes' undefined value, the same one set in the designer before any data
            // arrives.
            _boxV1.Value = Double.NaN;
            _boxV2.Value = Double.NaN;
            _boxA1.Value = Double.NaN;
            _boxA2.Value = Double.NaN;
        }

        private void DisplayData(object sender, EventArgs e)
        {
            // Inputs 0 to 3 map to V1, V2, A1 and A2; 2 and 3 are also the channel numbers used
            // for current ranges. Each box's own last value is passed back in, so smoothing
            // continues across calls.
            var inputs = ((CoreUnit)CurrentMeasurement.Instance.CoreView).Inputs;
            _boxV1.Value = GetUValue(_boxV1.Value, inputs[0]);
            _boxV2.Value = GetUValue(_boxV2.Value, inputs[1]);
            _boxA1.Value = GetIValue(_boxA1.Value, inputs[2], 2);
            _boxA2.Value = GetIValue(_boxA2.Value, inputs[3], 3);
        }

        /// <summary>
        /// Фильтрация нестабильности показаний
        /// </summary>
        private double Filter(double lastValue, double value, double alfa = 0.9)
        {
            // Exponential smoothing: with alfa 0.9, a last value of 10 and a new value of 20 give
            // 0.9*10 + 0.1*20 = 11. A NaN or infinite history restarts from the new value, and a
            // NaN or infinite sample is skipped.
            if (double.IsNaN(lastValue) || double.IsInfinity(lastValue))
                return value;
            if (double.IsNaN(value) || double.IsInfinity(value))
                return lastValue;
            return alfa * lastValue + (1.0 - alfa) * value;
        }

        /// <summary>
        /// Получить последнее значение напряжения
        /// </summary>
        private double GetUValue(double lastValue, CoreInput coreInput)
        {
            try
            {
                BaseSignal signal = coreInput.Signal;
                // Fills the shared _data buffer with all points currently in the signal; a failed
                // read returns NaN, which makes the next call restart smoothing from its first
                // sample.
                if (!signal.GetTableData(0, (int)signal.PointsCnt, ref _data))
                {
                    return Double.NaN;
                }

                // Readings beyond ±30.5, just past the ±30 V range label, are shown as infinities.
                const double max = 30.5;
                const double min = -30.5;
                // Samples are folded in order, so the result is the smoothed value after the
                // newest sample.
                foreach (var dataSample in _data)
                {
                    lastValue = Filter(lastValue, dataSample.Value, _filterFactor);
                }
                if (lastValue > max)
                    return Double.PositiveInfinity;
                if (lastValue < min)
                    return Double.NegativeInfinity;
                return lastValue;
            }
            catch (Exception ex)
            {
                // An exception is logged and the box shows NaN.
                MessageLib.OutputException(ex);
            }
            return Double.NaN;
        }

        /// <summary>
        /// Получить последнее значение силы тока
        /// </summary>
        private double GetIValue(double lastValue, CoreInput coreInput, int ch)
        {
            try
            {
                BaseSignal signal = coreInput.Signal;
                if (!signal.GetTableData(0, (int)signal.PointsCnt, ref _data))
                {
                    return Double.NaN;
                }

                // Range code read from the device for this channel; code 0 is the milliampere
                // range, and its samples are scaled by 1000 below.
                uint range = CurrentMeasurement.Instance.Multimeter.CoreDevice.ChRange(ch).Code;

                double max = 1.1;
                double min = -1.1;
                // Limits are ±1.1, or ±11 on the milliampere range of a B385, matching its ±10 mA
                // label. For example, 0.0005 A on code 0 becomes 0.5, inside ±1.1.
                if (range == 0 && GetShortType() == @"B385")
                {
                    max = 11.0;
                    min = -11.0;
                }

                foreach (var dataSample in _data)
                {
                    double val = dataSample.Value;
                    if (range == 0) val *= 1000;
                    lastValue = Filter(lastValue, val, _filterFactor);
                }
                if (lastValue > max)
                    return Double.PositiveInfinity;
                if (lastValue < min)
                    return Double.NegativeInfinity;
                return lastValue;
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
            }
            return Double.NaN;
        }

        #endregion

        #region NetworkSettingsMenu

        private void _menuTextBoxIP_TextChanged(object sender, EventArgs e)
        {
            _ipChanged = true;
        }

        private void _menuTextBoxPort_TextChanged(object sender, EventArgs e)
        {
            _portChanged = true;
        }

        private void _menuItemNetAddress_DropDownClosed(object sender, EventArgs e)
        {
            // Updates are posted with BeginInvoke so they run after the drop-down has finished
            // closing; the lambdas read the box text when they run, and both flags are cleared
            // either way.
            if (_ipChanged)
                BeginInvoke((MethodInvoker)(() => SetIP(_menuTextBoxIP.Text)));
            if (_portChanged)
                BeginInvoke((MethodInvoker)(() => SetPort(_menuTextBoxPort.Text)));
            _ipChanged = false;
            _portChanged = false;
        }

        /// <summary>
        /// Установить IP девайса
        /// </summary>
        private void SetIP(string strIp)
        {
            // проверяем состояние измерения
            var isValud = CurrentMeasurement.IsValid;
            if (!isValud)
            {
                return;
            }

            IPAddress address;
            // Text that does not parse as an IP address is ignored, leaving the device setting
            // unchanged.
            if (IPAddress.TryParse(strIp, out address))
            {
                CurrentMeasurement.Instance.Multimeter.CoreDevice.NetworkSettings.IPAddress = address;
            }
        }

        /// <summary>
        /// Установить порт девайса
        /// </summary>
        private void SetPort(string strPort)
        {
            // проверяем состояние измерения
            var isValid = CurrentMeasurement.IsValid;
            if (!isValid)
            {
                return;
            }

            // устанавливаем
            uint port;
            // Only text that parses as a uint is applied; anything else leaves the device port
            // unchanged.
            if (uint.TryParse(strPort, out port))
            {
                CurrentMeasurement.Instance.Multimeter.CoreDevice.NetworkSettings.Port = port;
            }
        }

        private void _menuTextBoxIP_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter closes the menu that holds the address item: first the box's own
                // drop-down, then its owner item's parent. That closes the submenu too, so
                // DropDownClosed applies the edits.
                var par1 = (ToolStripDropDown)_menuTextBoxIP.GetCurrentParent();
                var dropDown = (ToolStripDropDown)par1.OwnerItem.GetCurrentParent();
                dropDown.Close();
            }
        }

        private void _menuTextBoxPort_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Both text boxes sit in the same drop-down, so walking up from the IP box reaches
                // the same menu as from the port box.
                var par1 = (ToolStripDropDown)_menuTextBoxIP.GetCurrentParent();
                var dropDown = (ToolStripDropDown)par1.OwnerItem.GetCurrentParent();
                dropDown.Close();
            }
        }

        #endregion
        #region INputs menu

        /// <summary>
        /// Событие смены диапазона измерения тока панели A1 или A2
        /// </summary>
        private void _boxI_OnNeedNewRange(object sender, DisplayBox.NeedNewRangeEventArgs e)
        {
            // The box's requested range index becomes a device code: index 0 (amperes) gives code
            // 1, any other index gives code 0 (milliamperes). For example, A2 asking for index 1
            // sets channel 3 to code 0 and its units to mA.
            DisplayBox db = sender as DisplayBox;
            var ch = ((sender as DisplayBox) == _boxA1) ? 2 : 3;
            uint range = e.Range == 0 ? (uint)1 : (uint)0;
            CurrentMeasurement.Instance.Multimeter.CoreDevice.ChRange(ch).Code = range;
            db.Units = (range == 0) ? Resources.Units_mA : Resources.Units_A;
        }

        /// <summary>
        /// Выбор видимых панелей
        /// </summary>
        private void _InputsMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // The sender's Tag is its DisplayBox, set in the constructor.
            var menuItem = (ToolStripMenuItem)sender;
            ((DisplayBox)menuItem.Tag).Visible = menuItem.Checked;
            UpdateMenus();
            FitWindowSize();
        }

        /// <summary>
        /// Подогнать окно под размер панелей
        /// </summary>
        private void FitWindowSize()
        {
            // Only grows the window so that all visible boxes fit; a minimized window is left
            // alone.
            if (WindowState == FormWindowState.Minimized)
                return;

            // определяем минимальный размер рабочего пространства
            int minWidth = 50;
            int minHeight = 30;

            if (_boxV1.Visible)
            {
                minWidth = Math.Max(minWidth, _boxV1.Right);
                minHeight = Math.Max(minHeight, _boxV1.Bottom);
            }
            if (_boxV2.Visible)
            {
                minWidth = Math.Max(minWidth, _boxV2.Right);
                minHeight = Math.Max(minHeight, _boxV2.Bottom);
            }
            if (_boxA1.Visible)
            {
                minWidth = Math.Max(minWidth, _boxA1.Right);
                minHeight = Math.Max(minHeight, _boxA1.Bottom);
            }
            if (_boxA2.Visible)
            {
                minWidth = Math.Max(minWidth, _boxA2.Right);
                minHeight = Math.Max(minHeight, _boxA2.Bottom);
            }

            // добавляем размеры границ
            minWidth += 20;
            // For example, visible boxes reaching Right 300 and Bottom 200 need at least 320 by
            // 260; with no box visible the floor is 70 by 90.
            minHeight += 60;

            // если рабочее пространство больше размера окна, устанавливаем новый размер окна
            if (Width < minWidth)
                Width = minWidth;
            if (Height < minHeight)
                Height = minHeight;
        }

        #region Digit count

        /// <summary>
        /// Установить галочки справа от размера на панели меню
        /// </summary>
        private void SetMenuDigitV(int digCnt)
        {
            // The chosen item is marked with CheckState.Indeterminate and all others are cleared,
            // so a count outside 2 to 5 leaves none marked.
            _menuItem2digitV.CheckState = digCnt == 2 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem3digitV.CheckState = digCnt == 3 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem4digitV.CheckState = digCnt == 4 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem5digitV.CheckState = digCnt == 5 ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        /// <summary>
        /// Установить галочки справа от размера на панели меню
        /// </summary>
        private void SetMenuDigitA(int digCnt)
        {
            // Same marking as for voltage, over 2 to 6; a count outside that range leaves none
            // marked.
            _menuItem2digitA.CheckState = digCnt == 2 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem3digitA.CheckState = digCnt == 3 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem4digitA.CheckState = digCnt == 4 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem5digitA.CheckState = digCnt == 5 ? CheckState.Indeterminate : CheckState.Unchecked;
            _menuItem6digitA.CheckState = digCnt == 6 ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        /// <summary>
        /// Выбор количества цифр напряжения
        /// </summary>
        private void _menuItemDigitV_Click(object sender, EventArgs e)
        {
            // 5 is the default and also covers the 5-digit item itself; the result goes to both
            // voltage boxes.
            int digCnt = 5;
            if (sender == _menuItem2digitV)
                digCnt = 2;
            else if (sender == _menuItem3digitV)
                digCnt = 3;
            else if (sender == _menuItem4digitV)
                digCnt = 4;
            SetMenuDigitV(digCnt);

            _boxV1.DigitCount = digCnt;
            _boxV2.DigitCount = digCnt;
        }

        /// <summary>
        /// Выбор количества цифр силы тока
        /// </summary>
        private void _menuItemDigitA_Click(object sender, EventArgs e)
        {
            // The 6-digit choice exists only for current; 5 is the default and also covers the
            // 5-digit item, and the result goes to both current boxes.
            int digCnt = 5;
            if (sender == _menuItem2digitA)
                digCnt = 2;
            else if (sender == _menuItem3digitA)
                digCnt = 3;
            else if (sender == _menuItem4digitA)
                digCnt = 4;
            else if (sender == _menuItem6digitA)
                digCnt = 6;
            SetMenuDigitA(digCnt);

            _boxA1.DigitCount = digCnt;
            _boxA2.DigitCount = digCnt;
        }
        #endregion
        #endregion

        #region Other

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Keeps the window from being shrunk below the visible boxes; setting Width or Height
            // inside FitWindowSize raises Resize again, and that pass finds nothing left to grow.
            FitWindowSize();
        }

        #endregion

        #region Get options from VCP or Ethernet

        /// <summary>
        /// Событие выбора типа подключения
        /// </summary>
        private void _menuItemConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The connection type reaches the device only when a measurement exists; the menu
            // state below is updated either way.
            if (CurrentMeasurement.IsValid)
            {
                CurrentMeasurement.Instance.Multimeter.CoreDevice.FusedSettings.TypeProtocol = (TypeProtocol)_menuItemConnectionType.SelectedItem;
            }
            bool usb = (TypeProtocol)_menuItemConnectionType.SelectedItem == TypeProtocol.FTDI;
            // если тип подключения USB, то запрещаем IP-меню
            _menuItemNetAddress.Enabled = !usb;
            // USB is the FTDI virtual COM port: the list offers the machine's serial ports.
            _deviceList.Visible = usb;
            if (usb)
            {
                // The port list is rebuilt from the machine's serial ports each time USB is
                // chosen, and the device's current port is reselected when a measurement exists.
                _deviceList.Items.Clear();
                _deviceList.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
                if (CurrentMeasurement.IsValid)
                    _deviceList.SelectedItem = CurrentMeasurement.Instance.Multimeter.CoreDevice.FusedSettings.SerialPort;
            }
        }

        /// <summary>
        /// Событие выбора COM-порта
        /// </summary>
        private void _deviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the list leaves nothing selected, and the null check keeps the device's
            // port from being changed at that moment.
            if (CurrentMeasurement.IsValid && _deviceList.SelectedItem != null)
                CurrentMeasurement.Instance.Multimeter.CoreDevice.FusedSettings.SerialPort = (string)_deviceList.SelectedItem;
        }

        #endregion

        #region SetZero

        /// <summary>
        /// Each zero item's Tag is its DisplayBox, and the zeroing itself is left to the box.
        /// </summary>
        private void _menuItemSetZero_Click(object sender, EventArgs e)
        {
            ((DisplayBox)((ToolStripMenuItem)sender).Tag).SetZero();
        }

        #endregion

        #endregion
    }
}
