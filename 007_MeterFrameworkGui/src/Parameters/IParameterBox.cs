namespace MeterFramework.Gui.Parameters
{
    using System.Drawing;
    using System.Windows.Forms;

    using BrireDex.Theme;
    using ValreNor.GUI;

    /// <summary>
    /// Представляет параметр.
    /// </summary>
    public interface IParameterBox
    {
        /// <summary>
        /// Получает объект, предназначенный для перемещения параметра.
        /// </summary>
        GripControl Grip { get; }

        /// <summary>
        /// Получает объект, являющийся контролом, представляющим параметр.
        /// </summary>
        UserControl Control { get; }

        /// <summary>
        /// Получает или устанавливает иконку первого входа параметра.
        /// </summary>
        Image Input1Icon { get; set; }

        /// <summary>
        /// Получает или устанавливает иконку второго входа параметра.
        /// </summary>
        Image Input2Icon { get; set; }

        /// <summary>
        /// Получает или устанавливает видимость второго входа параметра.
        /// </summary>
        bool Input2IconIsVisible { get; set; }

        /// <summary>
        /// Получает иконку параметра.
        /// </summary>
        Image ParameterIcon { get; set; }

        /// <summary>
        /// Получает или устанавливает заголовок параметра.
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// Получает или устанавливает значение параметра.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Получает или устанавливает "активность" параметра. Определяет внешний вид параметра.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Происходит при щелчке левой кнопкой мыши.
        /// </summary>
        event System.EventHandler OnActivate;

        /// <summary>
        /// The theme used to colour the parameter box.
        /// </summary>
        ThemeV3 Theme { get; set; }
    }
}
