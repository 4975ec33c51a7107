using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Altalia.Globalization;

[assembly: InternalsVisibleTo("MeterFramework.Tests")]

namespace Meter
{
    /// <summary>
    /// Запуск программы: meter [файл.m3m | файл.m3t]
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Главная форма программы. Создается до любого измерения: измерения берут из нее окно и контейнер панелей.
        /// </summary>
        public static FormMain MainForm { get; internal set; }

        [STAThread]
        static void Main(string[] args)
        {
            // The captions of the program are Russian, so the localized names follow them.
            LocalizationMan.Init("ru");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            MainForm = new FormMain();
            // A measurement or template named on the command line is opened once the form is shown.
            if (args.Length > 0)
            {
                MainForm.FileToOpen = args[0];
            }
            Application.Run(MainForm);
        }
    }
}
