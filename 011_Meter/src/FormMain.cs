using System.Configuration;
using System.Windows.Forms;
using BrireDex.Theme;
using MeterFramework.App;
using MeterFramework.Gui;

namespace Meter
{
    /// <summary>
    /// Главная форма программы Meter: измерения Osc3Measurement, файлы измерений .m3m и шаблонов .m3t.
    /// </summary>
    public class FormMain : MeterFramework.App.FormMain
    {
        static FormMain()
        {
            // The base form builds its panels before this class's constructor runs, and each panel
            // takes its icon when it is built, so the icons are set here.
            MeterFramework.Gui.MeasurementPanel.DefaultIcon = Properties.Resources.MeasurementPanelIcon;
            PropertiesView.DefaultIcon = Properties.Resources.PropertiesPanelIcon;
            GraphPanel.DefaultIcon = Properties.Resources.GraphPanelIcon;

            DefaultTheme = LoadTheme(Properties.Resources.DefaultTheme);
            DefaultPrintTheme = LoadTheme(Properties.Resources.PrintTheme);
        }

        public FormMain()
        {
            AppName = Application.ProductName;
            AppNameInvariant = Properties.Resources.FormMain_Meter32;
            AppVer = Application.ProductVersion;
            MeasurementExt = "m3m";
            TemplateExt = "m3t";

            _MenuItemWorkMode.DropDownItems["_MenuItemOscilloscopeMode"].Image = Properties.Resources.OscilloscopeMode_24px;
            _MenuItemWorkMode.DropDownItems["_MenuItemMeterMode"].Image = Properties.Resources.MeterMode_24px;
        }

        /// <summary>
        /// Тема из строки XML ресурсов программы
        /// </summary>
        private static ThemeV3 LoadTheme(string xml)
        {
            ThemeV3 theme = new ThemeV3();
            theme.LoadFromString(xml);
            return theme;
        }

        protected override ApplicationSettingsBase BaseAppSettings => Properties.Settings.Default;

        protected override GuiMeasurement CreateNewMeasurement(string workSpace)
        {
            return Osc3Measurement.New(workSpace);
        }

        protected override GuiMeasurement CreateNewMeasurementByFile(string fileName, bool isTemplate)
        {
            if (isTemplate)
            {
                return Osc3Measurement.NewByTemplate(GetWorkspace(), fileName);
            }
            return Osc3Measurement.Open(GetWorkspace(), fileName);
        }

        protected override void ShowAboutDialog()
        {
            using (FormAbout dlg = new FormAbout(AppName, AppVer, Icon))
            {
                dlg.ShowDialog(this);
            }
        }
    }
}
