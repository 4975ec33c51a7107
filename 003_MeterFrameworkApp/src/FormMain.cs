using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValreNor;
using ValreNor.IO;
using BrireDex.Theme;
using Altalia.Common;
using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui.Parameters;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading;

namespace MeterFramework.App
{
    /// <summary>
    /// Главная форма интерфейса пользователя. Реализует простое меню и панель инструментов.
    /// Главная форма отображает перечень источников сигнала в виде иерархического списка.
    /// </summary>
    public abstract partial class FormMain : Form
    {
        /// <summary>
        /// Основные настройки приложения
        /// </summary>
        private BaseGlobalSettings _baseGlobalSettings = null;

        #region Вспомогательные визуальные компоненты интерфейса
        /// <summary>
        /// Визуальный компонент - панель измерения, со списком источников сигнала.
        /// </summary>
        public MeasurementPanel MeasurementPanel { get; } = new MeasurementPanel();
        public PropertiesView PropertiesPanel { get; } = new PropertiesView();
        #endregion

        /// <summary>
        /// Конструктор предка. Инициализирует визуальные элементы по умолчанию
        /// и обновляет настройки
        /// </summary>
        public FormMain()
        {
            try
            {
                // A failure while upgrading stored settings is reported but does not stop
                // construction. The form then continues with whatever values the settings object
                // holds.
                WindowsLib.UpgradeAppSettings(BaseAppSettings);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
            }

            // инициализировать визуальные компоненты
            InitializeComponent();

            FileToOpen = null;
            // Undefined falls into the default branch of SetCurrentMeasureMode, so the
            // oscilloscope items end up as the only checked ones. The designer initially marks
            // both the oscilloscope and the Run1 menu items as checked.
            SetCurrentMeasureMode(EnumMeasurementMode.Undefined);

            // Подписываемся на обновление от текущего измерения
            _CurrentMeasurement.AfterConnectionChanged += CurrentMeasurement_OnConnectionChanged;
            _CurrentMeasurement.OnGuiUnitChanged += CurrentMeasurement_OnGuiUnitChanged;

            // Привязываем меню к кнопкам, для вывода выпадающих списков
            _ToolBtnMesurement.DropDown = _MenuMesurement.DropDown;
            _ToolBtnView.DropDown = _MenuView.DropDown;
            _ToolBtnControl.DropDown = _MenuControl.DropDown;
            _ToolBtnTools.DropDown = _MenuTools.DropDown;
            _ToolBtnHelp.DropDown = _MenuHelp.DropDown;
        }

        #region Общие данные и функции


        #region Расширения файлов
        /// <summary>
        /// Файл, который следует открыть после запуска программы
        /// </summary>
        public string FileToOpen { get; set; }

        /// <summary>
        /// Возвращает строку расширения файлов измерений без точки. Устанавливается из производного класса
        /// </summary>
        public string MeasurementExt { get; protected set; } = null;

        /// <summary>
        /// Возвращает строку расширения файлов шаблонов измерений без точки. Устанавливается из производного класса
        /// </summary>
        public string TemplateExt { get; protected set; } = null;
        #endregion

        /// <summary>
        /// Название программы. Устанавливается в конструкторе производным классом
        /// </summary>
        public string AppName { get; protected set; } = null;
        public string AppNameInvariant { get; protected set; } = null;
        /// <summary>
        /// Версия программы. Устанавливается в конструкторе производного класса
        /// </summary>
        public string AppVer { get; protected set; } = null;

        /// <summary>
        /// Возвращает темы по умолчанию
        /// </summary>
        protected virtual ThemeV3 DefTheme => DefaultTheme;

        /// <summary>
        /// Возвращает темы по умолчанию для печати
        /// </summary>
        protected virtual ThemeV3 DefPrintTheme => DefaultPrintTheme;

        /// <summary>
        /// Локализация параметров темы
        /// </summary>
        protected virtual ThemeLocalization ThemeLocalizationInstance => ThemeLocalization;

        /// <summary>
        /// Настройки приложения производного класса. Должны содержать ключи, которые читает и пишет базовый класс
        /// </summary>
        protected abstract ApplicationSettingsBase BaseAppSettings { get; }

        /// <summary>
        /// Сохранить настройки базового класса
        /// </summary>
        private void SaveBaseAppSettings()
        {
            ApplicationSettingsBase st = BaseAppSettings;

            st["Global"] = _baseGlobalSettings;
            st["RecentMeasurements"] = _RecentMeasurements;
            st["RecentTemplates"] = _RecentTemplates;

            WindowsLib.SaveFormSettings(st, this, "FormMain");

            // The theme is saved under AppNameInvariant. The print theme uses AppNameInvariant +
            // ".PrintTheme", the same ID the print theme dialog uses.
            st["Theme"] = Theme.SaveToString(AppNameInvariant, AppVer);
            st["PrintTheme"] = PrintTheme.SaveToString(AppNameInvariant + ".PrintTheme", AppVer);
            // The layout is saved as a UTF-16 XML string. CreateNewMeasurement reads it back from
            // the same DockSettings key.
            st["DockSettings"] = GetDockSettingsAsXmlString();

            // Nothing reaches disk until Save is called, so all keys above are written together.
            st.Save();
        }

        /// <summary>
        /// Применяет настройки базового класса.
        /// </summary>
        private void ApplyBaseAppSettings()
        {
            ApplicationSettingsBase st = BaseAppSettings;

            // 800 × 600 is used when no saved window size exists.
            WindowsLib.ApplyFormSettings(st, this, "FormMain", 800, 600);

            // The "as ... ?? new" pattern turns a missing or wrong-typed stored value into a fresh
            // default object instead of null.
            _baseGlobalSettings = st["Global"] as BaseGlobalSettings ?? new BaseGlobalSettings();

            // The stored track range is copied into the static GuiGraph default before any
            // measurement is created or opened.
            GuiGraph.DefaultTrackRange = _baseGlobalSettings.TrackRange;

            _RecentMeasurements = st["RecentMeasurements"] as RecentFilesSettings ?? new RecentFilesSettings();
            _RecentTemplates = st["RecentTemplates"] as RecentFilesSettings ?? new RecentFilesSettings();

            // A missing, empty or unreadable stored theme falls back to the default. The Theme
            // setter then clones it and applies it to the panels.
            Theme = GetThemeFromSettings(st["Theme"] as string) ?? DefTheme;
            PrintTheme = GetThemeFromSettings(st["PrintTheme"] as string) ?? DefPrintTheme;
        }


        /// <summary>
        /// Здесь должен находиться код сохранения настроек производного класса в соответсвии с правилами .NET.
        /// Переопределяется в производном классе.
        /// </summary>
        protected virtual void SaveAppSettings()
        {
            SaveBaseAppSettings();
        }

        /// <summary>
        /// Здесь должен находиться код применения настроек производного класса в соответсвии с правилами .NET.
        /// Переопределяется в производном классе.
        /// </summary>
        protected virtual void ApplyAppSettings()
        {
            ApplyBaseAppSettings();
        }

        /// <summary>
        /// После отображения формы применяет настройки, открывает указанный файл
        /// либо выводит окно выбора действия при запуске.
        /// </summary>
        /// <param name="sender">Объект отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            // если форма в режиме дизайна - выходим.
            if (DesignMode)
            {
                return;
            }

            // Settings are applied in Shown rather than in the constructor, because AppName,
            // AppNameInvariant, AppVer and the file extensions are set by the derived class's
            // constructor, which runs after this base constructor.
            Text = AppName;
            ApplyAppSettings();
            UpdateUI();

            // DoEvents and the short sleep let the form finish painting before any file is opened
            // or the startup dialog appears. The sleep blocks the UI thread for that time.
            Application.DoEvents();
            Thread.Sleep( 100 );

            // The toolbar mode items take their text from the matching menu items, so both show
            // the same captions.
            _ButtonItemOscilloscopeMode.Text = _MenuItemOscilloscopeMode.Text;
            _ButtonItemMeterMode.Text = _MenuItemMeterMode.Text;
            _ButtonItemRun1Mode.Text = _MenuItemRun1Mode.Text;


            // The check marks are synced to the toolbars' actual visibility. Setting Checked
            // raises CheckedChanged, which writes the same visibility back.
            _MenuItemShowToolbarMeasurement.Checked = _ToolBarMeasurement.Visible;
            _MenuItemShowToolbarPanels.Checked = _ToolBarPanels.Visible;
            _MenuItemShowToolbarControl.Checked = _ToolBarControl.Visible;
            _MenuItemShowToolbarTools.Checked = _ToolBarTools.Visible;

            if (!string.IsNullOrEmpty(FileToOpen))
            {
                string ext = Path.GetExtension(FileToOpen);
                // Path.GetExtension keeps the dot and the comparison is case-sensitive. For
                // example, with MeasurementExt "abc", "data.abc" opens as a measurement but
                // "data.ABC" shows the unknown-extension warning.
                if (ext == "." + MeasurementExt)
                {
                    OpenMeasurement(FileToOpen);
                    // After opening a file passed at startup, the startup window is skipped.
                    return;
                }
                else if (ext == "." + TemplateExt)
                {
                    OpenTemplate(FileToOpen);
                    return;
                }
                else
                {
                    // After the warning, execution falls through to the startup window.
                    MessageLib.ShowMessageBox("Предупреждение", "Невозможно открыть файл", $"Файл {Path.GetFileName(FileToOpen)} имеет неизвестное программе расширение","Выберите пожалуйста другой файл" );
                }
            }

            Application.DoEvents();
            Thread.Sleep(330);

            // The startup window receives the recent measurement and template lists to offer as
            // shortcuts.
            using (FormStartupWindow fsw = new FormStartupWindow(_RecentMeasurements.List, _RecentTemplates.List))
            {
                if (fsw.ShowDialog(this) == DialogResult.OK)
                {
                    if (fsw.Action == FormStartupWindow.EnumAction.New)
                    {
                        CreateNewMeasurement();
                    }

                    else if (fsw.Action == FormStartupWindow.EnumAction.NewByTemplate)
                    {
                        // NewByTemplate and Open show file dialogs. OpenTemplate and OpenFile use
                        // the path already chosen in the startup window.
                        OpenTemplate();
                    }
                    else if (fsw.Action == FormStartupWindow.EnumAction.OpenTemplate)
                    {
                        OpenTemplate(fsw.File);
                    }
                    else if (fsw.Action == FormStartupWindow.EnumAction.Open)
                    {
                        OpenMeasurement();
                    }
                    else if (fsw.Action == FormStartupWindow.EnumAction.OpenFile)
                    {
                        OpenMeasurement(fsw.File);
                    }
                }
            }

        }

        /// <summary>
        /// Обработчик закрытия формы.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события, с помощью которых может происходить отмена закрытия формы</param>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Если измерение выполняется, останавливаем его
            e.Cancel = !TryToStop();
            if (e.Cancel)
            {
                return;
            }

            // Проверка измененй и предложение сохранить тоже отдельно
            e.Cancel = !CheckOnChangesAndSave();
            if (e.Cancel)
            {
                return;
            }

            // Save user setting:
            SaveAppSettings();

            // корректное удаление текущего измерения
            CurrentMeasurement.Dispose();
        }
        #endregion

        #region Меню и панель инструментов: Действия с измерениями

        /// <summary>
        /// Происходит в момент раскрытия подменю "Измерения". В этот момент в подменю формируется список
        /// последних открывавшихся измерений, для удобного быстрого доступа.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuMesurement_DropDownOpening(object sender, EventArgs e)
        {
            // The submenu is rebuilt every time it opens, so it always reflects the refreshed
            // recent list.
            FillLastMeasurementsMenu(_MenuItemOpenMeasurement.DropDownItems);
        }

        /// <summary>
        /// Происходит в момент раскрытия подменю у кнопки "Открыть". В этот момент в подменю формируется
        /// список последних открывавшихся измерений, для удобного быстрого доступа.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _ToolBtnOpenMeasurement_DropDownOpening(object sender, EventArgs e)
        {
            FillLastMeasurementsMenu(_ToolBtnOpenMeasurement.DropDownItems);
        }

        /// <summary>
        /// Пункт меню - Новое измерение
        /// Или кнопка для создания нового измерения
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemNewMeasurement_Click(object sender, EventArgs e)
        {
            CreateNewMeasurement();
        }

        /// <summary>
        /// Пункт меню - Создать по шаблону
        /// </summary>
        private void _MenuItemMeasurementByTemplate_Click(object sender, EventArgs e)
        {
            OpenTemplate();
        }


        /// <summary>
        /// Пункт меню - Загрузить в измерении
        /// Или кнопка для открытия измерений
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemOpenMeasurement_Click(object sender, EventArgs e)
        {
            // The menu dropdown is closed before the modal file dialog. The menu toolbar button
            // shares the same dropdown, so it closes too.
            _MenuMesurement.DropDown.Close();
            OpenMeasurement();
        }

        /// <summary>
        /// В случае нажатия на последнее сохраняемое измерение в меню - загружает его.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _LastMeasurementsMenuItem_OnClick(object sender, EventArgs e)
        {
            // Tag holds the full path; the visible text also carries the index prefix.
            OpenMeasurement((string)((ToolStripItem)sender).Tag);
        }

        /// <summary>
        /// Формирует список последних измерений в выпадающем подменю
        /// </summary>        
        /// <param name="dropDownItems">Коллекция диспетчеризации</param>
        private void FillLastMeasurementsMenu(ToolStripItemCollection dropDownItems)
        {
            // The items are cleared and recreated on each call, and their click handlers go with
            // them.
            _RecentMeasurements.Refresh();
            dropDownItems.Clear();

            ToolStripLabel tsl = new ToolStripLabel("Последние:");
            tsl.Font = new Font(tsl.Font, FontStyle.Bold);
            dropDownItems.Add(tsl);
            dropDownItems.Add(new ToolStripSeparator());

            int i = 0;
            foreach (string s in _RecentMeasurements.List)
            {
                i++;

                // Numbering starts at 1. For example, the second entry reads "2 " followed by its
                // path.
                ToolStripMenuItem tsmi = new ToolStripMenuItem(i + @" " + s);
                tsmi.Tag = s;
                tsmi.Click += _LastMeasurementsMenuItem_OnClick;
                dropDownItems.Add(tsmi);
            }
        }

        /// <summary>
        /// Кнопка - Сохранить
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemSaveMeasurement_Click(object sender, EventArgs e)
        {
            SaveMeasurement(false);
        }

        /// <summary>
        /// Кнопка - Сохранить как...
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemSaveMeasurementAs_Click(object sender, EventArgs e)
        {
            SaveMeasurement(true);
        }

        /// <summary>
        /// Обработчик кнопки и пункта меню: Сохранить шаблон
        /// </summary>
        private void _ToolBtnSaveAsTemplate_Click(object sender, EventArgs e)
        {
            SaveMeasurementAsTemplate();
        }


        /// <summary>
        /// Фрагмент графика - сохранение
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemSaveFragment_Click(object sender, EventArgs e)
        {
            GuiGraph activeGuiGraph = GetActiveGuiGraph();

            if (activeGuiGraph == null)
            {
                MessageLib.ShowError("Сохранить фрагмент", "Не удалось сохранить фрагмент.", "Активный лист не найден", "Создайте новый лист с графиками и попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                return;
            }

            // Границы фрагмента по координате X
            double startFragment = activeGuiGraph.GraphControl.XAxis.MinValue;
            double endFragment = activeGuiGraph.GraphControl.XAxis.MaxValue;
            TimeFormater tf = new TimeFormater(true) { Format = "HH:MM:SS.SSSSSS" };

            // Colons cannot appear in Windows file names, so they become dots. For example,
            // "00:01:05.250000" becomes "00.01.05.250000", and the suggested name part becomes
            // "[00.01.05.250000_00.02.00.000000]".
            string interval = tf.ValueToString(startFragment).Replace(':', '.');
            string intervalEnd = tf.ValueToString(endFragment).Replace(':', '.');
            string fragmentName = "[" + interval + "_" + intervalEnd + "]";
            // Выводим диалог сохранения файла
            string fileName = ShowFragmentSaveFileDialog(_CurrentMeasurement.Instance.Name, fragmentName, FileLib.GetExistedDir(_RecentMeasurements.LastDir));

            if (fileName == null)
            {
                return;
            }

            // Сохраняем
            _CurrentMeasurement.Instance.SaveFragment(fileName, startFragment, endFragment);
            
            // Добавляем в последние сохраняемые файлы
            AddLastMeasurementToSettings(fileName);
        }

        /// <summary>
        /// Обработчик кнопки и пункта меню: Сохранить
        /// </summary>
        /// <param name="saveAs"></param>
        private void SaveMeasurement(bool saveAs)
        {
            // Saving is allowed only for an existing measurement in Ready. The menu items
            // are disabled otherwise, but the check here covers direct calls such as
            // CheckOnChangesAndSave.
            if (!CurrentMeasurement.IsValid)
            {
                return;
            }

            // Если измерение выполняется, то возвращаемся
            if (CurrentMeasurement.Instance.State != EnumMeasurementState.Ready)
            {
                return;
            }

            try
            {
                string fileName = null;

                // Save As, or a measurement that has never been saved, always asks for a file
                // name. Otherwise the file is overwritten only when there are changes, and an
                // unchanged measurement returns without writing.
                if (saveAs || String.IsNullOrEmpty(CurrentMeasurement.Instance.FileName))
                {
                    // Выводим диалог сохранения файла
                    fileName = ShowMeasurementSaveFileDialog(CurrentMeasurement.Instance.Name, FileLib.GetExistedDir(_RecentMeasurements.LastDir));

                    if (fileName == null)
                    {
                        // The early returns here and below skip the toolbar refresh at the end of
                        // the method. Only a completed save or a caught exception reaches it.
                        return;
                    }
                }

                else if (CurrentMeasurement.Instance.Changed)
                {
                    fileName = CurrentMeasurement.Instance.FileName;
                }
                else
                {
                    return;
                }

                // Сохраняем
                CurrentMeasurement.Instance.SaveAsMeasurement(fileName);

                // Добавляем в последние сохраняемые файлы
                AddLastMeasurementToSettings(fileName);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Сохранить измерение", "Не удалось сохранить измерение.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
            }

            UpdateMeasToolbarAndMenuState();
        }

        /// <summary>
        /// Обработчик кнопки и пункта меню: Сохранить как шаблон
        /// </summary>
        private void SaveMeasurementAsTemplate()
        {
            if (!CurrentMeasurement.IsValid)
            {
                return;
            }

            // Если измерение выполняется, то возвращаемся
            if (CurrentMeasurement.Instance.State != EnumMeasurementState.Ready)
            {
                return;
            }

            try
            {
                // Templates always go through the dialog; there is no overwrite-in-place path as
                // there is for measurements.
                string fileName = ShowTemplateSaveFileDialog(CurrentMeasurement.Instance.Name, FileLib.GetExistedDir(_RecentTemplates.LastDir));

                if (fileName == null)
                {
                    return;
                }

                // Сохраняем
                CurrentMeasurement.Instance.SaveAsTemplate(fileName);

                // Добавляем в последние сохраняемые файлы
                AddLastTemplateToSettings(fileName);

            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Сохранить, как шаблон", "Не удалось сохранить измерение, как шаблон.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
            }
        }
        #endregion

        /// <summary>
        /// Создает отчет
        /// </summary>
        private void _MenuItemGenerateMSWordReport_Click(object sender, EventArgs e)
        {
            GuiGraph guiGraph = GetActiveGuiGraph();
            if (guiGraph == null)
            {
                MessageLib.ShowError("Создать отчет", "Не удалось создать отчет.", "Активный лист не найден", "Создайте новый лист с графиками и попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                return;
            }

            // Выбираем шаблон для отчета
            string selectedReportTemplate = "";

            using (FormSelectReportTemplate formSelectReportTemplate = new FormSelectReportTemplate())
            {
                // While the template dialog is open, the active graph shows the print theme. The
                // original theme is restored after the dialog whatever the result.
                ThemeV3 tempSavedTheme = guiGraph.GraphPanel.Theme;
                guiGraph.GraphPanel.Theme = PrintTheme;
                formSelectReportTemplate.ReportTemplateDir = Path.Combine(Application.StartupPath, "ReportTemplates");
                // The handler is attached only for the dialog's lifetime, so the print theme
                // editor opened from the dialog runs with the graph already in the print theme.
                formSelectReportTemplate.OnNeedPrintThemeEdit += _MenuItemColorPrintTheme_Click;
                DialogResult selectReportTemplateResult = formSelectReportTemplate.ShowDialog(this);
                formSelectReportTemplate.OnNeedPrintThemeEdit -= _MenuItemColorPrintTheme_Click;
                guiGraph.GraphPanel.Theme = tempSavedTheme;
                if (selectReportTemplateResult != DialogResult.OK)
                {
                    // Отмена
                    return;
                }
                selectedReportTemplate = formSelectReportTemplate.SelectedReportTemplate;
            }

            // Выводим диалог сохранения файла отчета
            string fileName = ShowReportSaveFileDialog(_CurrentMeasurement.Instance.Name);
            if (String.IsNullOrEmpty(fileName))
            {
                // Отмена
                return;
            }

            // Сохраняем
            _CurrentMeasurement.Instance.GenerateMSWordReport(selectedReportTemplate, fileName, guiGraph, PrintTheme);
        }


        /// <summary>
        /// Кнопка - Выход
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemExitApp_Click(object sender, EventArgs e)
        {
            // Отправляем команду закрытия формы, дальше будет происходить проверка на измененность файла и отмену закрытия формы, при условии реализации
            Close();
        }
        #region Меню и кнопочная панель: Действия с режимами измерения
        /// <summary>
        /// Вызывается при закрытии выпадающего меню режимов, запоминает время закрытия
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _ToolBtnWorkMode_DropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Records when the mode dropdown was closed.
            _ToolBtnWorkMode_DropDownCloseTime = DateTime.Now;
        }

        /// <summary>
        /// Обработчик пунктов меню: Осциллограф, Самописец, Измеритель.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemMode_Click(object sender, EventArgs e)
        {
            EnumMeasurementMode newMeasureMode = EnumMeasurementMode.Undefined;
            // Only Run1 and Meter items are matched. The oscilloscope items, and any other sender,
            // produce Undefined, which SetCurrentMeasureMode shows as oscilloscope mode. The mode
            // is read back from the measurement, so the UI shows whatever value it actually
            // accepted.
            if (sender == _MenuItemRun1Mode || sender == _ButtonItemRun1Mode)
            {
                newMeasureMode = EnumMeasurementMode.Run1;
            }
            else if (sender == _MenuItemMeterMode || sender == _ButtonItemMeterMode)
            {
                newMeasureMode = EnumMeasurementMode.Meter;
            }

            // There is no IsValid check here. The mode menu and button are enabled only while a
            // measurement exists and is not running (see UpdateCtrlToolbarAndMenuState).
            CurrentMeasurement.Instance.MeasurementMode = newMeasureMode;
            SetCurrentMeasureMode(CurrentMeasurement.Instance.MeasurementMode);
        }


        /// <summary>
        /// Уствновка текущего режима измерения
        /// </summary>
        /// <param name="newMeasureMode">Новый режим измерения</param>
        protected void SetCurrentMeasureMode(EnumMeasurementMode newMeasureMode)
        {
            ToolStripItem tsi;

            // The menu items and the toolbar dropdown items are kept in the same checked state,
            // and the toolbar button takes the text of the chosen menu item.
            switch (newMeasureMode)
            {
                case EnumMeasurementMode.Meter:
                {
                    tsi = _MenuItemMeterMode;
                    _ToolBtnWorkMode.ToolTipText = Properties.Resources.GuiParamOperationMode2;
                    _MenuItemRun1Mode.Checked = false;
                    _MenuItemOscilloscopeMode.Checked = false;
                    _MenuItemMeterMode.Checked = true;
                    _ButtonItemRun1Mode.Checked = false;
                    _ButtonItemOscilloscopeMode.Checked = false;
                    _ButtonItemMeterMode.Checked = true;
                    _ToolBtnWorkMode.Image = Properties.Resources.MeterMode_24px;
                    break;
                }
                case EnumMeasurementMode.Run1:
                {
                    tsi = _MenuItemRun1Mode;
                    _ToolBtnWorkMode.ToolTipText = Properties.Resources.GuiParamOperationMode1;
                    _MenuItemRun1Mode.Checked = true;
                    _MenuItemOscilloscopeMode.Checked = false;
                    _MenuItemMeterMode.Checked = false;
                    _ButtonItemRun1Mode.Checked = true;
                    _ButtonItemOscilloscopeMode.Checked = false;
                    _ButtonItemMeterMode.Checked = false;
                    _ToolBtnWorkMode.Image = Properties.Resources.OscilloscopeSingleMode_24px;
                    break;
                }
                default:
                {
                    tsi = _MenuItemOscilloscopeMode;
                    _ToolBtnWorkMode.ToolTipText = Properties.Resources.GuiParamOperationMode3;
                    _MenuItemRun1Mode.Checked = false;
                    _MenuItemOscilloscopeMode.Checked = true;
                    _MenuItemMeterMode.Checked = false;
                    _ButtonItemRun1Mode.Checked = false;
                    _ButtonItemOscilloscopeMode.Checked = true;
                    _ButtonItemMeterMode.Checked = false;
                    _ToolBtnWorkMode.Image = Properties.Resources.OscilloscopeAutoMode_24px;
                    break;
                }
            }

            _ToolBtnWorkMode.Text = tsi.Text;
        }
        /// <summary>
        /// Обработчик кнопки и пункта меню: Пуск
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemStartMeasurement_Click(object sender, EventArgs e)
        {
            // Если измерение не было загружено или создано, то возвращаемся
            if (!CurrentMeasurement.IsValid)
            {
                return;
            }

            // Если измерение уже в процессе выполнения, то возвращаемся
            if (CurrentMeasurement.Instance.State != EnumMeasurementState.Ready)
            {
                return;
            }

            // стартуем
            CurrentMeasurement.Instance.Start();
        }

        /// <summary>
        /// Обработчик кнопки и пункта меню: Стоп
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemStopMeasurement_Click(object sender, EventArgs e)
        {
            // Если измерение не было загружено или создано, то возвращаемся
            if (!CurrentMeasurement.IsValid)
            {
                return;
            }

            // Если измерение еще не выполняется, то возвращаемся
            if (CurrentMeasurement.Instance.State == EnumMeasurementState.Ready)
            {
                return;
            }

            // A running measurement is stopped normally. Any other non-ended state, such as
            // Stopping, is aborted, so pressing Stop a second time while stopping forces an abort.
            // UpdateCtrlToolbarAndMenuState switches the Stop icon to the abort image in that
            // state.
            switch (CurrentMeasurement.Instance.State)
            {
                case EnumMeasurementState.Running:
                    {
                        CurrentMeasurement.Instance.Stop();
                        break;
                    }
                default:
                    {
                        CurrentMeasurement.Instance.Abort();
                        break;
                    }
            }
        }

        #endregion

        #region Меню и панель инструментов: Управление отображением окон, тулбаров и доп. параметров

        /// <summary>
        /// Кнопка - Отобразить окно свойств
        /// </summary>
        private void _ToolBtnShowPropertiesPanel_Click(object sender, EventArgs e)
        {
            // With no source control, the panel is shown where it was before, or floating the
            // first time.
            ShowPropertiesPanel(null);
        }

        /// <summary>
        /// Кнопка - Отобразить окно списка источников
        /// </summary>
        private void _ToolBtnShowMesurementPanel_Click(object sender, EventArgs e)
        {
            ShowMeasurementPanel();
        }

        /// <summary>
        /// Пункт меню - Цвета приложения
        /// </summary>
        private void _MenuItemColorTheme_Click( object sender, EventArgs e)
        {
            ThemeDialog dlg = new ThemeDialog(DefTheme, Theme) { Localization = ThemeLocalizationInstance, ApplicationID = Application.ProductName };

            // ThemeChanged previews each edit live on the whole application. Cancel restores
            // BakTheme, so the preview does not persist.
            dlg.ThemeChanged += (o, args) =>
            {
                Theme = dlg.Theme;
            };

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Theme = dlg.Theme;
            }
            else
            { 
                Theme = dlg.BakTheme;
            }
        }

        private void _MenuItemColorPrintTheme_Click(object sender, EventArgs e)
        {
            // The dialog ID matches the key suffix used when the print theme is saved.
            ThemeDialog dlg = new ThemeDialog(DefPrintTheme, PrintTheme) { Localization = PrintThemeLocalization, ApplicationID = AppNameInvariant+".PrintTheme" };

            GuiGraph guiGraph = GetActiveGuiGraph();

            ThemeV3 backupTheme = null;

            // The print theme is previewed only on the active graph. With no active graph the
            // dialog still works but nothing on screen reflects the edits.
            if (guiGraph != null)
            {
                backupTheme = guiGraph.GraphPanel.Theme;
                guiGraph.GraphPanel.Theme = PrintTheme;
            }

            dlg.ThemeChanged += (o, args) =>
            {
                if (guiGraph != null)
                {
                    guiGraph.GraphPanel.Theme = dlg.Theme;
                }
            };

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                PrintTheme = dlg.Theme;
            }
            // The graph's own theme is restored whether or not the dialog was confirmed. When this
            // is opened from the report dialog, the restored theme is the print theme set there,
            // and that caller then restores the original.
            if (guiGraph != null)
            {
                guiGraph.GraphPanel.Theme = backupTheme;
            }
        }

        private void _MenuItemGlobalSettings_Click(object sender, EventArgs e)
        {
            using (FormGlobalSettings formGlobalSettings = new FormGlobalSettings())
            {
                formGlobalSettings.Settings = _baseGlobalSettings;
                if (formGlobalSettings.ShowDialog(this) == DialogResult.OK)
                {
                    _baseGlobalSettings = formGlobalSettings.Settings;
                    // On OK the static default track range is updated from the new settings.
                    GuiGraph.DefaultTrackRange = _baseGlobalSettings.TrackRange;
                }
            }
        }
        
        /// <summary>
        /// Пункт меню - Заморозить сигнал
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemFreezeSignal_Click(object sender, EventArgs e)
        {
            GuiGraph guiGraph = GetActiveGuiGraph();
            CurrentMeasurement.Instance.FreezeSignal( CurrentMeasurement.Instance.SelectedGuiUnit, guiGraph);
        }

        /// <summary>
        /// Пункт меню - Параметры
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemGraphParameters_Click(object sender, EventArgs e)
        {
            GuiGraph guiGraph = GetActiveGuiGraph();
            if (guiGraph == null)
            {
                return;
            }

            // The parameters panel of the active graph is docked on the right.
            guiGraph.Parameters.ShowBuiltInPanel( DockState.DockRight );
        }

        /// <summary>
        /// Кнопка - О программе
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Аттрибуты события</param>
        private void _MenuItemAbout_Click(object sender, EventArgs e)
        {
            ShowAboutDialog();
        }

        /// <summary>
        /// Отображает окно "О программе"
        /// </summary>
        protected abstract void ShowAboutDialog();
        #endregion

        #region Дефолтные диалоги Windows
        /// <summary>
        /// Отображает диалоговое окно для выбора имени отчета
        /// </summary>
        /// <param name="name">Название отчета</param>
        public string ShowReportSaveFileDialog(string name)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.CreatePrompt = false;
                sfd.DefaultExt = "doc";
                sfd.Filter = "Документ Word (*.doc)|*.doc|Все файлы (*.*)|*.*";
                sfd.FilterIndex = 1;
                sfd.OverwritePrompt = true;
                sfd.ShowHelp = false;
                sfd.Title = "Сохранить отчет как";
                sfd.ValidateNames = false;
                if (!String.IsNullOrEmpty(name))
                {
                    // For example, a measurement named "Test" suggests "Отчет__Test". An empty
                    // name suggests "Отчет".
                    sfd.FileName = "Отчет__" + name;
                }
                else
                {
                    sfd.FileName = "Отчет";
                }

                if (sfd.ShowDialog() != DialogResult.OK)
                    return null;

                return sfd.FileName;
            }
        }

        /// <summary>
        /// Отображает диалоговое окно для выбора имени файла фрагментана сохранения.
        /// </summary>
        /// <param name="name">Название измерения</param>
        /// <param name="interval">Временной интервал, включающий фрагмент</param>
        /// <param name="lastdir">Последняя выбранная директория</param>
        public string ShowFragmentSaveFileDialog(string name, string interval, string lastdir)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.CreatePrompt = false;
                sfd.DefaultExt = this.MeasurementExt;
                sfd.Filter = $"Измерения|*.{this.MeasurementExt}|Все файлы|*.*";
                sfd.FilterIndex = 0;
                sfd.OverwritePrompt = true;
                sfd.ShowHelp = false;
                sfd.Title = "Сохранить фрагмент как";
                sfd.ValidateNames = false;
                sfd.InitialDirectory = lastdir;
                // For example, name "Test" and interval "[a_b]" give "Test__Ф[a_b]", with the
                // measurement extension added by the dialog.
                sfd.FileName = name + "__Ф" + interval;
                if (sfd.ShowDialog() != DialogResult.OK)
                    return null;

                return sfd.FileName;
            }
        }

        /// <summary>
        /// Отображает диалоговое окно для выбора имени файла измерения для сохранения
        /// </summary>
        /// <param name="name">Название измерения</param>
        /// <param name="lastdir">Последняя выбранная директория</param>
        public string ShowMeasurementSaveFileDialog(string name, string lastdir)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.CreatePrompt = false;
                sfd.DefaultExt = this.MeasurementExt;
                sfd.Filter = $"Измерения|*.{this.MeasurementExt}|Все файлы|*.*";
                sfd.FilterIndex = 0;
                sfd.OverwritePrompt = true;
                sfd.ShowHelp = false;
                sfd.Title = "Сохранить измерение как";
                sfd.ValidateNames = false;
                sfd.InitialDirectory = lastdir;
                sfd.FileName = name;
                if (sfd.ShowDialog() != DialogResult.OK)
                    return null;

                return sfd.FileName;
            }
        }

        /// <summary>
        /// Отображает диалоговое окно для выбора имени файла шаблона измерения для сохранения
        /// </summary>
        /// <param name="name">Название измерения</param>
        /// <param name="lastdir">Последняя выбранная директория</param>
        public string ShowTemplateSaveFileDialog(string name, string lastdir)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.CreatePrompt = false;
                sfd.DefaultExt = TemplateExt;
                sfd.Filter = $"Шаблоны измерений|*.{this.TemplateExt}|Все файлы|*.*";
                sfd.FilterIndex = 0;
                sfd.OverwritePrompt = true;
                sfd.ShowHelp = false;
                sfd.Title = "Сохранить шаблон как";
                sfd.ValidateNames = false;
                sfd.InitialDirectory = lastdir;
                sfd.FileName = name;
                if (sfd.ShowDialog() != DialogResult.OK)
                    return null;

                return sfd.FileName;
            }
        }

        /// <summary>
        /// Отображает диалоговое окно для выбора имени файла измерения для загрузки
        /// </summary>
        /// <param name="lastdir">Последняя выбранная директория</param>
        public string ShowMeasurementOpenFileDialog(string lastdir)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.AddExtension = true;
                ofd.AutoUpgradeEnabled = true;
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.DefaultExt = MeasurementExt;
                // The filter accepts both listed extensions whatever MeasurementExt is, while the
                // default extension follows MeasurementExt.
                ofd.Filter = $"Измерения|*.vlm;*.m3m|Все файлы|*.*";
                ofd.FilterIndex = 0;
                ofd.ShowHelp = false;
                ofd.Title = "Открыть измерение";
                ofd.ValidateNames = false;
                ofd.InitialDirectory = lastdir;
                if (ofd.ShowDialog() != DialogResult.OK)
                    return null;

                return ofd.FileName;
            }
        }

        /// <summary>
        /// Отображает диалоговое окно для выбора имени файла шаблона измерения для загрузки
        /// </summary>
        /// <param name="lastdir">Последняя выбранная директория</param>
        public string ShowTemplateOpenFileDialog(string lastdir)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.AddExtension = true;
                ofd.AutoUpgradeEnabled = true;
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.DefaultExt = TemplateExt;
                // The filter accepts both listed template extensions whatever TemplateExt is,
                // while the default extension follows TemplateExt.
                ofd.Filter = $"Шаблоны измерений|*.vot;*.m3t|Все файлы|*.*";
                ofd.FilterIndex = 0;
                ofd.ShowHelp = false;
                ofd.Title = "Создать измерение по шаблону";
                ofd.ValidateNames = false;
                ofd.InitialDirectory = lastdir;
                if (ofd.ShowDialog() != DialogResult.OK)
                    return null;

                return ofd.FileName;
            }
        }
        #endregion

        #region Обновление состояния формы и элементов меню
        /// <summary>
        /// Признак наличия в памяти измерения
        /// </summary>
        protected bool MeasurementIsExist
        {
            get
            {
                return CurrentMeasurement.IsValid;
            }
        }

        /// <summary>
        /// Признак того что измерение существует и выполняется.
        /// </summary>
        protected bool MeasurementIsRun
        {
            get
            {
                // Stopping and every other state except Ready count as running, so editing
                // and saving stay disabled until the measurement has fully ended.
                return (MeasurementIsExist && (_CurrentMeasurement.Instance.State != EnumMeasurementState.Ready));
            }
        }

        /// <summary>
        /// Измерение может быть запущенно
        /// </summary>
        protected bool MeasurementCanStart
        {
            get
            {
                return (MeasurementIsExist && _CurrentMeasurement.Instance.CanStart);
            }
        }

        /// <summary>
        /// Признак того, что в измерении имеются не сохраненные данные.
        /// </summary>
        protected bool MeasurementIsChanged
        {
            get
            {
                return (MeasurementIsExist && _CurrentMeasurement.Instance.Changed);
            }
        }

        protected bool MeasurementCanRun
        {
            get
            {
                return (MeasurementIsExist && _CurrentMeasurement.Instance.Changed);
            }
        }


        /// <summary>
        /// Обновление состояния панели инструментов в соответствии с состоянием выполнения измерения.
        /// </summary>
        protected virtual void UpdateUI()
        {
            // Caption first, then the menus and toolbars, then the parts that depend on the active
            // graph and the selected output.
            UpdateMainFormCaption();
            UpdateMeasToolbarAndMenuState();
            UpdateCtrlToolbarAndMenuState();
            UpdateViewToolbarAndMenuState();
            UpdateUIDependentOnGraph();
            UpdateUIDependentOnOutput();
        }

        /// <summary>
        /// Обновление заголовка главного окна
        /// </summary>
        protected virtual void UpdateMainFormCaption()
        {
            // For example, AppName "App" with a changed measurement whose FullName is "M1" gives
            // the title "App - M1*".
            Text = AppName;
            if (MeasurementIsExist)
            {
                Text += " - " + _CurrentMeasurement.Instance.FullName;
                if (MeasurementIsChanged)
                {
                    Text += @"*";
                }
            }
        }

        /// <summary>
        /// Обновление состояния элементов меню и панели инструментов для Измерений.
        /// </summary>
        protected virtual void UpdateMeasToolbarAndMenuState()
        {
            // New, template and open stay disabled while running, so the current measurement
            // cannot be replaced mid-run.
            _MenuItemNewMeasurement.Enabled = _ToolBtnNewMeasurement.Enabled = !MeasurementIsRun;
            _MenuItemMeasurementByTemplate.Enabled = _ToolBtnMeasurementByTemplate.Enabled = !MeasurementIsRun;
            _MenuItemOpenMeasurement.Enabled = _ToolBtnOpenMeasurement.Enabled = !MeasurementIsRun;

            _MenuItemSaveAsTemplate.Enabled = _ToolBtnSaveAsTemplate.Enabled = MeasurementIsExist && !MeasurementIsRun;

            // Save is enabled only when there are unsaved changes. Save As has no toolbar button
            // and needs only an existing, stopped measurement.
            _MenuItemSaveMeasurement.Enabled = _ToolBtnSaveMeasurement.Enabled = MeasurementIsExist && MeasurementIsChanged && !MeasurementIsRun;
            _MenuItemSaveMeasurementAs.Enabled = MeasurementIsExist && !MeasurementIsRun;

            _MenuItemSaveFragment.Enabled = _ToolBtnSaveFragment.Enabled = MeasurementIsExist && !MeasurementIsRun;
            _MenuItemGenerateMSWordReport.Enabled = _ToolBtnGenerateMSWordReport.Enabled = MeasurementIsExist && !MeasurementIsRun;
        }

        protected virtual void UpdateCtrlToolbarAndMenuState()
        {
            // Start also requires CanStart from the measurement, beyond being present and stopped.
            _MenuItemStartMeasurement.Enabled = _BtnStart.Enabled = MeasurementIsExist && !MeasurementIsRun && MeasurementCanStart;
            _MenuItemStopMeasurement.Enabled = _BtnStop.Enabled = MeasurementIsExist && MeasurementIsRun;
            _MenuItemWorkMode.Enabled = _ToolBtnWorkMode.Enabled = MeasurementIsExist && !MeasurementIsRun;

            // In the Stopping state the Stop button shows the abort icon, matching the Abort call
            // that a second press makes.
            if (MeasurementIsExist && CurrentMeasurement.Instance.State == EnumMeasurementState.Stopping)
            {
                _MenuItemStopMeasurement.Image = Properties.Resources.Abort_16px;
                _BtnStop.Image = Properties.Resources.Abort_24px;
            }
            else
            {
                _MenuItemStopMeasurement.Image = Properties.Resources.Stop_16px;
                _BtnStop.Image = Properties.Resources.Stop_24px;
            }
        }

        protected virtual void UpdateViewToolbarAndMenuState()
        {
            // The colour theme can be edited only with a stopped measurement present. Global
            // settings need only that nothing is running.
            _MenuItemColorTheme.Enabled = MeasurementIsExist && !MeasurementIsRun;
            _MenuItemGlobalSettings.Enabled = !MeasurementIsRun;
        }

        private void UpdateUIDependentOnOutput()
        {
            UpdateFreezeSignalBtnAndMenuState();
            UpdatePostProcBtnAndMenuState();
        }

        private void UpdateFreezeSignalBtnAndMenuState()
        {
            GuiMeasurement curMeasurement = _CurrentMeasurement.Instance;
            // Instance is null when no measurement exists, which disables freezing.
            bool res = curMeasurement != null && curMeasurement.CanFreezeSignal(curMeasurement.SelectedGuiUnit);
            _MenuItemFreezeSignal.Enabled = _ToolBtnFreezeSignal.Enabled = res;
        }


        protected void UpdateUIDependentOnGraph()
        {
            GuiGraph curGuiGraph = GetActiveGuiGraph();
            UpdateUIDependentOnGraph( curGuiGraph );
        }

        /// <summary>
        /// Обновление состояния элементов меню и панели инструментов, для доп. функций графиков. 
        /// </summary>
        protected virtual void UpdateUIDependentOnGraph( GuiGraph curGuiGraph )
        {
            // The graph parameters and print theme commands require an active graph. The print
            // theme also requires that nothing is running.
            bool isActiveGraph = (curGuiGraph != null);

            _MenuItemGraphParameters.Enabled = _ToolBtnGraphParameters.Enabled = isActiveGraph;
            _MenuItemColorPrintTheme.Enabled = isActiveGraph && !MeasurementIsRun;
        }

        private void _MenuItemShowToolbarMeasurement_CheckedChanged(object sender, EventArgs e)
        {
            // The items use CheckOnClick, so clicking a menu item toggles the toolbar through this
            // handler.
            _ToolBarMeasurement.Visible = _MenuItemShowToolbarMeasurement.Checked;
        }

        private void _MenuItemShowToolbarControl_CheckedChanged(object sender, EventArgs e)
        {
            _ToolBarControl.Visible = _MenuItemShowToolbarControl.Checked;
        }

        private void _MenuItemShowToolbarPanels_CheckedChanged(object sender, EventArgs e)
        {
            _ToolBarPanels.Visible = _MenuItemShowToolbarPanels.Checked;
        }

        private void _MenuItemShowToolbarTools_CheckedChanged(object sender, EventArgs e)
        {
            _ToolBarTools.Visible = _MenuItemShowToolbarTools.Checked;
        }

        private void _ToolBarsContainer_TopToolStripPanel_ControlAdded(object sender, ControlEventArgs e)
        {
            var toolStrip = e.Control as ToolStrip;

            if (toolStrip == null)
            {
                return;
            }

            // A toolbar docked at the top shows image and text for items that have text.
            // Separators and other items without text are left alone.
            foreach (ToolStripItem tsi in toolStrip.Items)
            {
                if (!String.IsNullOrEmpty(tsi.Text))
                {
                    tsi.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                }
            }
        }

        private void _ToolBarsContainer_LeftToolStripPanel_ControlAdded(object sender, ControlEventArgs e)
        {
            var toolStrip = e.Control as ToolStrip;

            if (toolStrip == null)
            {
                return;
            }

            // The main menu and the menu toolbar are excluded so they keep their text captions
            // when docked on the left. Other left-docked toolbars drop to image only.
            if (toolStrip == _MainMenuStrip)
            {
                return;
            }

            if (toolStrip == _ToolBarMenu)
            {
                return;
            }

            foreach (ToolStripItem tsi in toolStrip.Items)
            {
                if (!String.IsNullOrEmpty(tsi.Text))
                {
                    tsi.DisplayStyle = ToolStripItemDisplayStyle.Image;
                }
            }
        }

        #endregion

        #region Контейнер закрепления интерфейсов и связанные события и методы
        public DockPanel DockPanel
        {
            get { return _DockPanel; }
        } // DockPanel




        /// <summary>
        /// Событие происходит для определения отображаемого в докпанели экземпляра окна
        /// может возникать по событию активизации панели, например из меню "Окно"
        /// </summary>
        /// <param name="persistString"></param>
        /// <returns></returns>
        private IDockContent OnDeserializeDockContent(string persistString)
        {
            // Панель обозревателя
            if (persistString == MeasurementPanel.GetType().FullName)
            {
                // The two shared panels are identified by the full type name that DockPanel Suite
                // writes as the persist string. Every other persisted window is looked up through
                // the current measurement.
                return MeasurementPanel;
            }

            // Панель свойств
            if (persistString == PropertiesPanel.GetType().FullName)
            {
                return PropertiesPanel;
            }

            // Если измерение не было создано или открыто, то возвращаемся
            if (!CurrentMeasurement.IsValid)
            {
                // With no measurement, no window is supplied for measurement-specific entries in
                // the layout.
                return null;
            }

            return _CurrentMeasurement.Instance.GetDockContent(persistString);
        }

        /// <summary>
        /// Отобразить закрепленную панель обозревателя
        /// </summary>
        public void ShowMeasurementPanel()
        {
            // A non-null DockPanel means the panel is already attached, so Show restores its
            // previous place. Only the first showing docks it on the left.
            if (MeasurementPanel.DockPanel != null)
            {
                MeasurementPanel.Show();
                return;
            }

            MeasurementPanel.Show(_DockPanel, DockState.DockLeft);
        }

        /// <summary>
        /// Отобразить панель свойств, примыкая ее к указанному контролу
        /// </summary>
        public void ShowPropertiesPanel(Control source)
        {
            if (source != null)
            {
                // Bounds are in the parent's client coordinates, so they are converted to screen
                // coordinates through the parent before the float window is placed next to the
                // control. A control without a parent uses Bounds as they are.
                PropertiesPanel.Show(_DockPanel, DockState.Float);
                Form floatForm = PropertiesPanel.FloatPane.FloatWindow;
                Rectangle controlRect = source.Bounds;
                if (source.Parent != null)
                {
                    controlRect = source.Parent.RectangleToScreen(controlRect);
                }
                floatForm.Location = WindowsLib.LocateDocking(controlRect, floatForm.Size, Orientation.Vertical);
                return;
            }

            if (PropertiesPanel.DockPanel != null)
            {
                PropertiesPanel.Show();
                return;
            }
            // The first showing without a source control floats the panel at the default float
            // size.
            PropertiesPanel.Show(_DockPanel, DockState.Float);
        }

        /// <summary>
        /// Обработчик события, происходит когда меняется активная закладка 
        /// </summary>
        /// <param name="sender">Объект отправитель</param>
        /// <param name="e">Аттрибуты события</param>
        void _DockPanel_ActiveDocumentChanged(object sender, EventArgs e)
        {
            GuiGraph curGuiGraph = GetActiveGuiGraph();

            UpdateUIDependentOnGraph(curGuiGraph);

            // Делаем обертку выбранной, если она существует
            if (curGuiGraph != null)
            {
                // Selecting the graph makes the selection-dependent UI follow the newly active
                // tab.
                curGuiGraph.Select();
            }
        }

        /// <summary>
        /// Ищет функциональную обертку, ассоциированную с текущей закладкой, если она найдена - возвращает ее
        /// В противном случае возвращает Null
        /// </summary>
        /// <returns>Обертка или Null</returns>
        public GuiGraph GetActiveGuiGraph()
        {
            // Ищем закладку

            GuiGraph res = null;
            // DockPanelSuite refreshes ActiveDocument from Win32 focus hooks, which Mono lacks, so
            // the shown tab of the document pane is read instead; with the hooks both are the same.
            IDockContent activeDocument = _DockPanel.ActiveDocumentPane?.ActiveContent;

            try
            {
                if (activeDocument != null)
                {
                    if (CurrentMeasurement.IsValid)
                    {
                        foreach (GuiGraph guiGraph in CurrentMeasurement.Instance.GetAllGraphs())
                        {
                            // A graph matches only if its panel is visible and its built-in panel
                            // is the active document.
                            if (!guiGraph.GraphPanel.IsHidden && guiGraph.BuiltInPanel == activeDocument)
                            {
                                res = guiGraph;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and null is returned, so callers treat it as having no
                // active graph.
                MessageLib.OutputException(ex);
            }
            return res;
        }
        #endregion

        #region Текущее измерение
        /// <summary>
        /// Текущее измерение, может быть Null если в программе еще нет измерения.
        /// </summary>
        public GuiConnector<GuiMeasurement> CurrentMeasurement { get { return _CurrentMeasurement; } }

        /// <summary>
        /// One connector lives for the whole form and only its Instance is swapped. Handlers
        /// subscribed in the constructor therefore survive opening other measurements.
        /// </summary>
        private GuiConnector<GuiMeasurement> _CurrentMeasurement = new GuiConnector<GuiMeasurement>();

        protected void CurrentMeasurement_OnConnectionChanged(object sender)
        {
            UpdateUI();
        }

        protected void CurrentMeasurement_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // MeasChanged, ConfirmChanges and Resetting refresh the UI only when they come from the
            // measurement itself, not from its child units.
            if (msg.SourceUnit == CurrentMeasurement.Instance)
            {
                if (msg.Value == EnumGuiUnitChangeType.MeasChanged)
                {
                    UpdateUI();
                    return;
                }

                if (msg.Value == EnumGuiUnitChangeType.ConfirmChanges || msg.Value == EnumGuiUnitChangeType.Resetting  )
                {
                    UpdateUI();
                    return;
                }
            }

            // Start, stop and selection changes refresh the UI whatever unit sends them.
            if (msg.Value == EnumGuiUnitChangeType.AfterStart || msg.Value == EnumGuiUnitChangeType.AfterStop)
            {
                UpdateUI();
                return;
            }

            if (msg.Value == EnumGuiUnitChangeType.Selected)
            {
                UpdateUI();
                return;
            }

            // A mode change on a graph refreshes only the graph-dependent items.
            if (msg.Value == EnumGuiUnitChangeType.MeasurementModeChanged && msg.SourceUnit is GuiGraph)
            {
                UpdateUIDependentOnGraph();
                return;
            }
        }

        /// <summary>
        /// Проверяет отличия измерения от загруженного из файла и запрос о сохранении данных при отличиях
        /// </summary>
        /// <returns>Значение False - следует выполнить прерывание процесса, спросив у пользователя требуется ли сохранение данных</returns>
        protected bool CheckOnChangesAndSave()
        {
            // Проверяем существует ли измерение
            if (!_CurrentMeasurement.IsValid)
            {
                // Returns true to let the caller continue and false to abort it. With no
                // measurement there is nothing to save.
                return true;
            }

            // и завершено ли оно?
            if (_CurrentMeasurement.Instance.State != EnumMeasurementState.Ready)
            {
                // A running measurement always aborts the caller, without asking.
                return false;
            }

            if (!CurrentMeasurement.Instance.Changed)
            {
                return true;
            }

            // Yes is the default button. Yes saves through the Save As path, No discards the
            // changes, and Cancel aborts the caller.
            DialogResult dr = MessageBox.Show(this, @"Сохранить изменения для " + CurrentMeasurement.Instance.Name, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

            if (dr == DialogResult.Yes)
            {
                SaveMeasurement(true);
                return !CurrentMeasurement.Instance.Changed;
            }

            return dr == DialogResult.No;
        }


        /// <summary>
        /// С подтверждения пользователя останавливает выполняемое измерение и ожидает его окончания.
        /// </summary>
        /// <returns>true - если измерение еще не запускалось или остановлено по запросу.</returns>
        protected bool TryToStop()
        {
            // Если измерение не было создано или открыто, то возвращаемся
            if (!_CurrentMeasurement.IsValid)
            {
                return true;
            }

            if (_CurrentMeasurement.Instance.State == EnumMeasurementState.Ready)
            {
                return true;
            }

            // The default button is No (Button2), so pressing Enter keeps the measurement running
            // and cancels the calling action.
            if (MessageBox.Show(this, @"Вполняется измерение. Вы хотите остановить измерение и выйти?", "Внимание",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) ==
                DialogResult.Yes)
            {
                CurrentMeasurement.Instance.Stop();

                // The UI thread is blocked for up to 100 × 25 ms = 2.5 s here. The method returns
                // true after that even if the state is still not Ready, so callers that
                // need a stopped measurement check the state again.
                for (int i = 0; i < 100 && CurrentMeasurement.Instance.State != EnumMeasurementState.Ready; i++)
                {
                    System.Threading.Thread.Sleep(25);
                }
                return true;
            }

            return false;
        }
        #endregion

        #region Методы отображения и сохранения состояния панелей: закрепленных окон, окна, меню, панелей инструментов.


        /// <summary>
        /// Применяет правила размещения окон в контейнере из заданного файла
        /// </summary>
        /// <param name="dockSettingsFileName"> Имя файла, в котором содержатся настройки размещения окон </param>
        public void ApplyDockSettings(string dockSettingsFileName)
        {
            try
            {
                // Очищаем панель
                while (_DockPanel.Contents.Count > 0)
                {
                    ((DockContent)_DockPanel.Contents[_DockPanel.Contents.Count - 1]).DockPanel = null;
                }

                // загружаем
                _DockPanel.LoadFromXml(dockSettingsFileName, OnDeserializeDockContent);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
            }
        }

        /// <summary>
        /// Возвращает XML строку с правилами размещения окон в контейнере
        /// </summary>
        /// <returns> Строка содержащая XML </returns>
        public string GetDockSettingsAsXmlString()
        {
            try
            {
                MemoryStream ms = new MemoryStream(5000);
                // The layout is written and read as Encoding.Unicode (UTF-16).
                // ApplyGlobalDockSettings must decode with the same encoding or LoadFromXml cannot
                // parse the string. The 5000-byte capacity is only an initial size; the stream
                // grows as needed.
                _DockPanel.SaveAsXml(ms, Encoding.Unicode);
                return Encoding.Unicode.GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                // On failure null is returned, and SaveBaseAppSettings stores that null as the
                // DockSettings value. ApplyGlobalDockSettings ignores a null or empty value.
                return null;
            }
        }

        /// <summary>
        ///  Применяет правила размещения окон в контейнере из строки содержащей XML
        /// </summary>
        /// <param name="dockSettings"> Строка содержащее XML с праивлами размещения окон </param>
        public void ApplyGlobalDockSettings(string dockSettings)
        {
            if (String.IsNullOrEmpty(dockSettings))
            {
                // An empty or missing layout leaves the current windows as they are; the panel is
                // cleared only when there is XML to load.
                return;
            }
            try
            {
                MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(dockSettings));

                // Очищаем панель
                while (_DockPanel.Contents.Count > 0)
                {
                    ((DockContent)_DockPanel.Contents[_DockPanel.Contents.Count - 1]).DockPanel = null;
                }

                _DockPanel.LoadFromXml(ms, OnDeserializeDockContent);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Проверяет наличие рабочей папки и создает ее при необходимости
        /// </summary>
        /// <returns></returns>
        public string GetWorkspace()
        {
            // A missing folder is replaced by the user's Documents folder, and that replacement is
            // written back into the global settings.
            string workspace = _baseGlobalSettings.WorkSpace;
            if (!Directory.Exists(workspace))
            {
                workspace = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                MessageLib.ShowMessageBox("Предупреждение", "Указанная в настройках папка для временных файлов не существует",  "Указанная папка: " + _baseGlobalSettings.WorkSpace, "Будет использоваться папка по умолчанию: " + workspace);
                _baseGlobalSettings.WorkSpace = workspace;
            }
            // For example, WorkSpace "D:\Data" and AppNameInvariant "App" give "D:\Data\App
            // workspace".
            workspace = Path.Combine(workspace, AppNameInvariant + @" workspace");
            return workspace;
        }

        /// <summary>
        /// Создать новое измерение, может переопределяться в производном классе
        /// </summary>
        protected virtual void CreateNewMeasurement()
        {
            // The first try covers creating the measurement and the second covers wiring it into
            // the panels. Either failure disposes the connector, so no half-built measurement
            // stays current.
            try
            {
                if (!CheckOnChangesAndSave())
                {
                    return;
                }

                // The previous measurement's connector is disposed before a new instance is
                // assigned, the same order used by OpenTemplate and OpenMeasurement.
                CurrentMeasurement.Dispose();
                CurrentMeasurement.Instance = CreateNewMeasurement(GetWorkspace());
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Новое измерение", "Не удалось создать новое измерение.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                CurrentMeasurement.Dispose();
                return;
            }

            try
            {
                ShowMeasurementPanel();
                // The global layout saved under DockSettings is applied after the instance is
                // assigned, so measurement windows can be resolved. The measurement panel is shown
                // first so it exists in the dock panel before the layout replaces it.
                ApplyGlobalDockSettings(BaseAppSettings["DockSettings"] as string);
                foreach (GuiUnit guiUnit in CurrentMeasurement.Instance.Sources.Childs)
                {
                    CurrentMeasurement.Instance.ShowSource(guiUnit);
                }
                // Both panels are connected after the sources are shown, and the measurement is
                // then selected.
                MeasurementPanel.Connector.GuiUnit = CurrentMeasurement.GuiUnit;
                PropertiesPanel.Connector.GuiUnit = CurrentMeasurement.GuiUnit;
                CurrentMeasurement.GuiUnit.Select();

                SetCurrentMeasureMode(CurrentMeasurement.Instance.MeasurementMode);
                // применить тему
                CurrentMeasurement.Instance.Theme = Theme;

            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Новое измерение", "Не удалось создать новое измерение.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                CurrentMeasurement.Dispose();
            }
        }

        /// <summary>
        /// Создает измерение производного класса в указанной рабочей папке
        /// </summary>
        /// <param name="workSpace">Рабочая папка</param>
        protected abstract GuiMeasurement CreateNewMeasurement(string workSpace);

        /// <summary>
        /// Создает измерение производного класса из файла измерения или по файлу шаблона
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="isTemplate">true - файл является шаблоном</param>
        protected abstract GuiMeasurement CreateNewMeasurementByFile(string fileName, bool isTemplate);

        /// <summary>
        /// Создать новое измерение по шаблону
        /// </summary>
        private void OpenTemplate()
        {
            string fileName = ShowTemplateOpenFileDialog(FileLib.GetExistedDir(_RecentTemplates.LastDir));
            if (fileName == null)
            {
                return;
            }

            OpenTemplate(fileName);
        }

        /// <summary>
        /// Создать новое измерение по шаблону
        /// </summary>
        /// <param name="fileName">Имя файла шаблона</param>
        private void OpenTemplate(string fileName)
        {
            try
            {
                if (!CheckOnChangesAndSave())
                {
                    return;
                }

                // True marks the file as a template. The template joins the recent list only after
                // it has been opened without an exception.
                CurrentMeasurement.Dispose();
                ApplyOpenedMeasurement(CreateNewMeasurementByFile(fileName, true));
                AddLastTemplateToSettings(fileName);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Новое измерение", "Не удалось создать новое измерение по шаблону.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                CurrentMeasurement.Dispose();
            }

        }
        /// <summary>
        /// Открывает измерение из указанного файла
        /// </summary>
        /// <param name="fileName">Имя файла измерения</param>
        private void OpenMeasurement(string fileName)
        {
            try
            {
                if (!CheckOnChangesAndSave())
                {
                    return;
                }

                CurrentMeasurement.Dispose();
                ApplyOpenedMeasurement(CreateNewMeasurementByFile(fileName, false));
                // The recent list is updated only after the measurement has been opened without an
                // exception.
                AddLastMeasurementToSettings(fileName);
            }
            catch (Exception ex)
            {
                MessageLib.OutputException(ex);
                MessageLib.ShowError("Открытие измерения", "Не удалось открыть измерение.", ex, "Попробуйте еще раз, в случае неудачи, обратитесь за помощью к администратору компьютера или разработчикам данного ПО.");
                CurrentMeasurement.Dispose();
            }
        }

        /// <summary>
        /// Загрузить измерение из файла в указанной папке
        /// </summary>
        private void OpenMeasurement()
        {
            // Выводим диалог открытия файла
            string fileName = ShowMeasurementOpenFileDialog(FileLib.GetExistedDir(_RecentMeasurements.LastDir));

            if (fileName == null)
            {
                return;
            }
            OpenMeasurement(fileName);
        }

        /// <summary>
        /// Финализирует открытие из файла измерения
        /// </summary>
        private void ApplyOpenedMeasurement(GuiMeasurement openMeasurement)
        {
            // The instance is assigned before ApplyDockSettings. OnDeserializeDockContent resolves
            // measurement windows only while CurrentMeasurement.IsValid, so in the other order
            // every measurement window in the layout would come back as null.
            CurrentMeasurement.Instance = openMeasurement;
            MeasurementPanel.Connector.GuiUnit = openMeasurement;
            PropertiesPanel.Connector.GuiUnit = openMeasurement;

            // Per-file layouts come from a file in the measurement's work folder, not from the
            // global DockSettings string.
            ApplyDockSettings(openMeasurement.GetDockSettingsFileName(openMeasurement.WorkDir));
            openMeasurement.Select();

            SetCurrentMeasureMode(openMeasurement.MeasurementMode);
            // применить тему
            ApplyTheme();
        }


        #region Operations with the LastMeasurements, с двумя дополнительных методами
        /// <summary>
        /// Информация о последних измерениях
        /// </summary>
        public RecentFilesSettings RecentMeasurements { get { return _RecentMeasurements; } }
        
        /// <summary>
        /// Поле для доступа к настройкам списка последних открывавшихся файлов измерений
        /// </summary>
        private RecentFilesSettings _RecentMeasurements = null;
        
        /// <summary>
        /// Each list is trimmed to 7 entries after every addition.
        /// </summary>
        const int MAX_RECENT_MEASUREMENTS = 7;

        /// <summary>
        /// Добавляет имя файла в список последних открывавшихся файлов измерений
        /// и ограничивает длину списка.
        /// </summary>
        /// <param name="fileName">Имя файла измерения</param>
        private void AddLastMeasurementToSettings(string fileName)
        {
            _RecentMeasurements.AddLastFile(fileName);
            _RecentMeasurements.Trim(MAX_RECENT_MEASUREMENTS);
        }
        #endregion Operations with the LastMeasurements

        #region Operations with the LastTemplates, с двумя дополнительными методами
        /// <summary>
        /// Информация о последних открывавшихся шаблонах
        /// </summary>
        public RecentFilesSettings RecentTemplates { get { return _RecentTemplates; } }

        /// <summary>
        /// Поле для доступа к настройкам списка последних открывавшихся файлов шаблонов
        /// </summary>
        private RecentFilesSettings _RecentTemplates = null;
        const int MAX_RECENT_TEMPLATES = 7;

        /// <summary>
        /// Последние использованные шаблоны
        /// </summary>
        public IList<string> LastTemplates {  get { return _RecentTemplates.List.AsReadOnly(); } }
        /// <summary>
        /// Добавляет имя файла в список последних открывавшихся файлов шаблонов
        /// и ограничивает длину списка.
        /// </summary>
        /// <param name="fileName">Имя файла шаблона</param>
        private void AddLastTemplateToSettings(string fileName)
        {
            _RecentTemplates.AddLastFile(fileName);
            _RecentTemplates.Trim(MAX_RECENT_TEMPLATES);
        }

        #endregion Operations with the LastTemplates

        private void btnMagic1_Click(object sender, EventArgs e)
        {
        }

        private void btnMagic2_Click(object sender, EventArgs e)
        {
        }

        #region State of program (state in which it's saves to disk between runs, all themes are immediately applied)
        #region Локализация параметров темы
        private static ThemeLocalization _themeLocalization = null;

        /// <summary>
        /// Создает локализацию темы по умолчанию
        /// </summary>
        /// <returns>Локализация темы по умолчанию</returns>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // Built once on first access and shared by every FormMain. The keys must match the
                // node paths in CreateDefaultTheme.
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.Add("DockPanels", new ThemeLocalization(DockPanelTheme.ThemeLocalization, "en", "Docking panels", "ru", "Панели"));
                    _themeLocalization.Add("Strips", new ThemeLocalization(ToolStripTheme.ThemeLocalization, "en", "Menus and toolbars", "ru", "Меню и панели инструментов"));
                    _themeLocalization.Add("MeasurementPanel", new ThemeLocalization(MeasurementPanel.ThemeLocalization, "en", "Measurement panel", "ru", "Панель измерения"));
                    _themeLocalization.Add("PropertiesPanel", new ThemeLocalization(PropertiesView.ThemeLocalization, "en", "Properties panel", "ru", "Панель свойств"));
                    _themeLocalization.Add("ParametersPanel", new ThemeLocalization(ParametersPanel.ThemeLocalization, "en", "Parameters panels", "ru", "Панели параметров"));
                    _themeLocalization.Add("Parameters", new ThemeLocalization(ParameterBox2Row.ThemeLocalization, "en", "Parameters", "ru", "Параметры"));
                    _themeLocalization.Add("Graphs", new ThemeLocalization(GraphPanel.ThemeLocalization, "en", "Graphs", "ru", "Листы"));
                }
                return _themeLocalization;
            }
        }
        #endregion
        #region Theme settings
        #region Default Theme
        /// <summary>
        /// Created when the type is first used, before any instance exists.
        /// </summary>
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();

        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 result = new ThemeV3();
            result.AddByPath("DockPanels", DockPanelTheme.CreateDefaultTheme());
            result.AddByPath("Strips", ToolStripTheme.CreateDefaultTheme());
            result.AddByPath("MeasurementPanel", MeasurementPanel.CreateDefaultTheme());
            result.AddByPath("PropertiesPanel", PropertiesView.CreateDefaultTheme());

            result.AddByPath("ParametersPanel", ParametersPanel.CreateDefaultTheme());
            result.AddByPath("Parameters", ParameterBox2Row.CreateDefaultTheme());
            result.AddByPath("Graphs", GraphPanel.CreateDefaultTheme());

            return result;
        }

        public static ThemeV3 DefaultTheme
        {
            get { return _defaultTheme; }
            set
            {
                if (_defaultTheme == value)
                {
                    return;
                }
                // Assigning null recreates the built-in default. Any other value is checked
                // against the current default's structure before replacing it.
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }

                // check value its same to DefaultTheme
                BaseTreeNode.Validate(_defaultTheme, value, true, true);

                _defaultTheme = value;
            }
        }
        #endregion
        #region Current Theme
        private ThemeV3 _theme;
        public ThemeV3 Theme
        {
            get { return _theme; }
            set
            {
                // The shared default instance is never stored; a clone is kept instead, so later
                // edits to the current theme cannot change DefTheme. A null value also yields a
                // clone of the default.
                if (value == null || value == DefTheme)
                {
                    _theme = (ThemeV3)DefTheme.Clone();
                }
                else
                {
                    // check value its same to DefaultTheme
                    BaseTreeNode.Validate(DefTheme, value, true, true);
                    _theme = value;
                }

                // ApplyTheme runs on every assignment, including assigning the same theme again.
                ApplyTheme();
            }
        }

        private void ApplyTheme()
        {
            // The node names must match the paths used in CreateDefaultTheme and the keys in
            // ThemeLocalization, otherwise the lookups find no node.
            DockPanelTheme.ApplyTheme(_DockPanel, _theme.Node<ThemeV3>("DockPanels"));
            ToolStripTheme.ApplyTheme(_theme.Node<ThemeV3>("Strips"));
            MeasurementPanel.Theme = _theme.Node<ThemeV3>("MeasurementPanel");
            PropertiesPanel.Theme = _theme.Node<ThemeV3>("PropertiesPanel");

            // The current measurement receives the whole theme, not a single node.
            if (_CurrentMeasurement.IsValid)
                _CurrentMeasurement.Instance.Theme = Theme;
        }

        /// <summary>
        /// Возвращает тему из строки или null, если тему не удалось распознать
        /// </summary>
        /// <param name="strTheme">Строка с темой</param>
        /// <returns>Тема или null</returns>
        private static ThemeV3 GetThemeFromSettings(string strTheme)
        {
            ThemeV3 result = null;
            try
            {
                // An empty or missing string silently yields null. Only a string that fails to
                // parse shows the warning. In both cases the caller falls back to the default
                // theme.
                if (!String.IsNullOrEmpty(strTheme))
                {
                    result = new ThemeV3();
                    result.LoadFromString(strTheme);
                }
            }
            catch (Exception)
            {
                MessageLib.ShowMessageBox("Предупреждение", "Текущая тема повреждена", null, "Будет использована тема поумолчанию");
                result = null;
            }
            return result;
        }
        #endregion
        #endregion

        #region Print Theme settings
        /// <summary>
        /// The print theme covers only the graph panel, which is why its localization is the graph
        /// panel's.
        /// </summary>
        public static ThemeV3 CreateDefaultPrintTheme()
        {
            return GraphPanel.CreateDefaultTheme();
        }

        private static ThemeLocalization _printThemeLocalization = null;

        public static ThemeLocalization PrintThemeLocalization
        {
            get
            {
                if (_printThemeLocalization == null)
                {
                    _printThemeLocalization = GraphPanel.ThemeLocalization;
                }
                return _printThemeLocalization;
            }
        }

        private static ThemeV3 _defaultPrintTheme = CreateDefaultPrintTheme();

        public static ThemeV3 DefaultPrintTheme
        {
            get { return _defaultPrintTheme; }
            set
            {
                if (_defaultPrintTheme == value)
                {
                    return;
                }
                // Assigning null recreates the built-in print default. Any other value is checked
                // against the current one's structure before replacing it.
                if (value == null)
                {
                    _defaultPrintTheme = CreateDefaultPrintTheme();
                    return;
                }

                // check value its same to DefaultTheme
                BaseTreeNode.Validate(_defaultPrintTheme, value, true, true);

                _defaultPrintTheme = value;
            }
        }

        private ThemeV3 _PrintTheme;
        public ThemeV3 PrintTheme
        {
            get { return _PrintTheme; }
            set
            {
                // Unlike Theme, assigning PrintTheme applies nothing. The print theme takes effect
                // only when it is set on a graph or passed to report generation.
                if (value == null || value == DefPrintTheme)
                {
                    _PrintTheme = (ThemeV3)DefPrintTheme.Clone();
                    return;
                }
                else
                {
                    // check value its same to DefaultTheme
                    BaseTreeNode.Validate(DefPrintTheme, value, true, true);
                    _PrintTheme = value;
                }
            }
        }

        #endregion
        #region Working with PostProc button
        private void UpdatePostProcBtnAndMenuState()
        {
            GuiMeasurement curMeasurement = _CurrentMeasurement.Instance;
            bool res = false;
            // Tag is cleared first, so a click never acts on an output that is no longer selected.
            _toolBtnPostProc.Tag = null;

            if (curMeasurement != null)
            {
                GuiOutput selectedOutput = curMeasurement.PostProcOutput(curMeasurement.SelectedGuiUnit);
                if (selectedOutput != null)
                {
                    // The icon and tooltip reflect the on/off state of the output returned for the
                    // selected unit.
                    bool postProcOn = selectedOutput.PostProcOn;
                    // Moving-average post-processing shows smoothing icons. Every other type shows
                    // filter icons.
                    if (selectedOutput.PostProcType == EnumPostProcType.Smoothing)
                    {
                        _toolBtnPostProc.Image = postProcOn ? Properties.Resources.SmothingOn_24px : Properties.Resources.SmothingOff_24px;
                        _toolBtnPostProc.ToolTipText = "Сглаживание: " + (postProcOn ? "Вкл." : "Выкл.");
                    }
                    else
                    {
                        _toolBtnPostProc.Image = postProcOn ? Properties.Resources.FilterOn_24px : Properties.Resources.FilterOff_24px;
                        _toolBtnPostProc.ToolTipText = "Фильтрация: " + (postProcOn ? "Вкл." : "Выкл.");
                    } 
                    _toolBtnPostProc.Tag = selectedOutput;
                    res = true;
                }
            }

            // When unavailable, the button always falls back to the smoothing-off icon and a "not
            // available" tooltip.
            _toolBtnPostProc.Enabled = res;
            if (!_toolBtnPostProc.Enabled)
            {
                _toolBtnPostProc.Image = Properties.Resources.SmothingOff_24px;
                _toolBtnPostProc.ToolTipText = "Функция не доступна";
            }
        }

        private void _toolBtnPostProc_Click(object sender, EventArgs e)
        {
            // Tag holds the output chosen during the last UI update. A null Tag means
            // post-processing is unavailable.
            GuiOutput selectedOutput = _toolBtnPostProc.Tag as GuiOutput;
            if (selectedOutput == null)
            {
                return;
            }
            selectedOutput.PostProcOn = !selectedOutput.PostProcOn;
        }

        private void _toolBtnPostProc_MouseUp(object sender, MouseEventArgs e)
        {
            GuiOutput selectedOutput = _toolBtnPostProc.Tag as GuiOutput;
            if (selectedOutput == null)
            {
                return;
            }

            // A right button release opens the editor.
            if (e.Button == MouseButtons.Right)
            {
                // The editor is modeless and owned by this form. Its apply handler writes to the
                // output captured when it was opened, even if the selection has changed since.
                PostprocessingEditorForm form = new PostprocessingEditorForm()
                {
                    PostEnabled = selectedOutput.PostProcOn,
                    PostProcType = selectedOutput.PostProcType,
                    SmoothingWindow = selectedOutput.SmoothingWindow,
                    Fcut = selectedOutput.Fcut
                };

                form.Theme = Theme.NodeByPath<ThemeV3>("DropDownPanels");
                form.DockTo(_toolBtnPostProc.Owner.RectangleToScreen(_toolBtnPostProc.Bounds), Orientation.Horizontal, EnumCorner.LeftBottom);
                form.OnApplySettings += (object obj, EventArgs args) =>
                {
                    selectedOutput.PostProcOn = form.PostEnabled;
                    selectedOutput.SmoothingWindow = form.SmoothingWindow;
                    selectedOutput.PostProcType = form.PostProcType;
                    selectedOutput.Fcut = form.Fcut;
                }; 
                form.Show(this);
            }
        }
        #endregion
        #endregion
    } // class FormMain
} // namespace MeterFramework.App
