using System;
using System.Threading;
using System.Windows.Forms;
using Altalia.Globalization;

namespace Multimeter
{
    public static class Program
    {
        /// <summary>
        /// The program's main form. The measurement hosts no dock panels: its dispatcher and dialogs
        /// belong to this form, so it is set before the form loads and creates the measurement.
        /// </summary>
        public static MainForm MainForm { get; set; }

        [STAThread]
        public static void Main()
        {
            // Only English and Russian are supported; any other UI language falls back to English.
            var lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (lang == "en" || lang == "ru")
            {
                LocalizationMan.Init(lang, new string[] { lang });
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en");
                LocalizationMan.Init("en", new[] { "en" });
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm = new MainForm();
            Application.Run(MainForm);
        }
    }
}
