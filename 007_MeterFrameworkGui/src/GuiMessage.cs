using MeterFramework.GraphNetwork;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Описывает сообщение, пересылаемое через GUI-контруктивы
    /// </summary>
    public class GuiMessage : IMessage
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="value">Содержимое сообщения</param>
        public GuiMessage(GuiUnit source, EnumGuiUnitChangeType value, OnCoreUnitChangedArgs cuChangedArgs = null)
        {
            // Source is kept as object; SourceUnit gives null when it is not a GuiUnit.
            Source = source;
            Data = value;
            CoreUnitChangedArgs = cuChangedArgs;
        }

        /// <summary>
        /// Данные, передаваемые сообщением
        /// </summary>
        public object Data { get; }

        /// <summary>
        /// ссылка на сома сообщение
        /// </summary>
        public object Source { get; }

        /// <summary>
        /// ссылка на вложенное сообщение
        /// </summary>
        public IMessage Message => Data as IMessage;

        /// <summary>
        /// Значение, передаемое сообщением
        /// </summary>
        public EnumGuiUnitChangeType Value => Data is EnumGuiUnitChangeType ? (EnumGuiUnitChangeType)Data : EnumGuiUnitChangeType.AttachedMessage;

        public GuiUnit SourceUnit => Source as GuiUnit;

        public OnCoreUnitChangedArgs CoreUnitChangedArgs { get; private set; }

        /// <summary>
        /// Возвращает строковое представление сообщения для логирования
        /// </summary>
        /// <returns></returns>
        public string ToLog()
        {
            // Formatting is left to the shared BaseMessage routine.
            return BaseMessage.CreateLog(this);
        }
    }
}
