using System;
using MeterFramework.Gui;

namespace MeterFramework.App
{
    /// <summary>
    /// Основные настройки приложения: папка для временных файлов измерений и интервал слежения листов.
    /// Хранятся в пользовательских настройках приложения (XmlSerializer), поэтому свойства открыты для записи.
    /// </summary>
    public class BaseGlobalSettings
    {
        public BaseGlobalSettings()
        {
            // The Documents folder is the one GetWorkspace falls back to, so a first start gives no warning.
            WorkSpace = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            TrackRange = GuiGraph.DefaultTrackRange;
        }

        /// <summary>
        /// Папка для временных файлов измерений
        /// </summary>
        public string WorkSpace { get; set; }

        /// <summary>
        /// Интервал слежения листов по оси времени, с
        /// </summary>
        public double TrackRange { get; set; }

        /// <summary>
        /// Копия настроек для редактирования
        /// </summary>
        public BaseGlobalSettings Clone()
        {
            return (BaseGlobalSettings)MemberwiseClone();
        }
    }
}
