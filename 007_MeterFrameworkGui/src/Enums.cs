namespace MeterFramework.Gui
{
    #region Делегаты

    /// <summary>
    /// Делегат для комаднды, который принимает измерение и отображает выбранное.
    /// </summary>
    /// <param name="meas">Измерение, которое вызвало событие.</param>
    public delegate void DelegateCmdAction(GuiMeasurement meas);

    #endregion

    #region Перечисления

    /// <summary>
    /// Определяет цвет сообщения.
    /// </summary>
    public enum EnumColorState
    {
        /// <summary>
        /// Нормальное сообщение.
        /// </summary>
        Normal,
        /// <summary>
        /// Критическое сообщение.
        /// </summary>
        Red,
        /// <summary>
        /// Сообщение для обработки. Ошибка.
        /// </summary>
        Orange,
        /// <summary>
        /// Green has no documented meaning beyond its name.
        /// </summary>
        Green
    }

    /// <summary>
    /// Тип изменений элемента измерения.
    /// </summary>
    public enum EnumGuiUnitChangeType
    {
        /// <summary>
        /// Изменения пользовательской надстройки.
        /// </summary>
        BindingChanged,
        /// <summary>
        /// Добавлено в список измерений.
        /// </summary>
        Added,
        /// <summary>
        /// Перед удалением из списка измерений.
        /// </summary>
        BeforeRemove,
        /// <summary>
        /// Добавлен элемент в компонент.
        /// </summary>
        ChildAdded,
        /// <summary>
        /// Убран элмент из компонента.
        /// </summary>
        ChildRemoved,
        /// <summary>
        /// Элемент выбран.
        /// </summary>
        Selected,
        /// <summary>
        /// С элементв снято выделение.
        /// </summary>
        Unselected,
        /// <summary>
        /// Перед началом измерения.
        /// </summary>
        BeforeStart,
        /// <summary>
        /// После начала измерения.
        /// </summary>
        AfterStart,
        /// <summary>
        /// Перед остановкой измерения.
        /// </summary>
        BeforeStop,
        /// <summary>
        /// После остановка измерения.
        /// </summary>
        AfterStop,
        /// <summary>
        /// Перед прерыванием программного обеспечения.
        /// </summary>
        BeforeAbort,
        /// <summary>
        /// Выполнена замена ядра измерения.
        /// </summary>
        CoreChanged,
        /// <summary>
        /// Settings, state, measurement change and attached-message notices have no further doc
        /// comments.
        /// </summary>
        SettingsChanged,
        StateChanged,
        MeasChanged,
        AttachedMessage,
        /// <summary>
        /// Элемент переименован.
        /// </summary>
        Renamed,
        /// <summary>
        /// Дерево элементов перестроено.
        /// </summary>
        Rebuild,
        /// <summary>
        /// Изменения измерения подтверждены (сохранены).
        /// </summary>
        ConfirmChanges,
        /// <summary>
        /// Измерение сбрасывается.
        /// </summary>
        Resetting,
        /// <summary>
        /// Изменен режим измерения.
        /// </summary>
        MeasurementModeChanged
    }

    /// <summary>
    /// Определяет тип используемой графики.
    /// </summary>
    public enum EnumGuiView
    {
        /// <summary>
        /// Используется обычный тип иконки.
        /// </summary>
        Standart,
        /// <summary>
        /// Используется совместимость с GuiViewVelrelor.
        /// </summary>
        Velrelor,
        /// <summary>
        /// Используется совместимость с GuiViewBrinevex.
        /// </summary>
        Brinevex
    }

    /// <summary>
    /// Указывает режимы работы осциллографа.
    /// </summary>
    public enum EnumMeasurementMode
    {
        /// <summary>
        /// Как осциллограф.
        /// </summary>
        Oscilloscope,
        /// <summary>
        /// Как измеритель.
        /// </summary>
        Meter,
        /// <summary>
        /// A third mode alongside Oscilloscope and Meter; its behaviour is defined where it is
        /// used.
        /// </summary>
        Run1,
        /// <summary>
        /// Режим не задан.
        /// </summary>
        Undefined
    }

    /// <summary>
    /// Деиствие при удалении значений (virtual)Value..
    /// </summary>
    public enum GuiInputActionOnDelete
    {
        /// <summary>
        /// Удаляется выше начинающися с текущего элемента.
        /// </summary>
        Delete = 0,
        /// <summary>
        /// Входы заменяются значением по умолчанию.
        /// </summary>
        Clear = 1
    }

    #endregion
}
