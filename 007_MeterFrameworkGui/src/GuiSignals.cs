using System;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Представление папки с текущими сигналами
    /// </summary>
    [Guid("E990E9D9-2B30-4260-8656-6A08CD04C8F5")]
    public class GuiSignals : GuiFolder
    {
        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="measurement">ссылка на контейнер измерения</param>
        public GuiSignals(GuiMeasurement measurement, string objType) : base(measurement, objType)
        {
        }

        #endregion

        #region Работа с дочерними элементами

        /// <summary>
        /// Добавление сигнала
        /// </summary>
        /// <param name="source">Выходной графический элемент</param>
        public void AddSignal(GuiUnit source, GuiUnit.EnumAutoNameMode mode)
        {
            AddChild(source, mode);
        }

        #endregion

        #region Сериализация

        /// <summary>
        /// Запись свойств датчика в xml-узел
        /// </summary>
        /// <returns></returns>
        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            // Each child is saved under a "Signal" node, which ReadFromXml reads back.
            SaveChildsToXml(Childs, dest, "Signal");
        }

        /// <summary>
        /// Чтение свойств измерителя из xml-узла
        /// </summary>
        /// <param name="src"></param>
        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            XmlNodeList subNodes = src.SelectNodes("Signal");
            // With no "Signal" nodes only the base properties are restored.
            if (subNodes.Count < 1) return;

            foreach (XmlNode subSrc in subNodes)
            {
                //Заметим, что для чтения ID нужно по идее использовать coreColleciton из parentMeter.
                //Т.к. parentMeter может поменяться в дальеейшем (поскольку чтение GUI может идти с ошибками),
                //то будем передавать соответствующий coreColleciton через параметр.
                CoreUnit coreUnit = GetCoreUnitForXML(subSrc, version);
                if (coreUnit == null) continue;

                //Создаем выходной элемент
                GuiUnit subGuiUnit = TypeLib.CreateXmlType(subSrc, new object[] { Measurement, coreUnit }) as GuiUnit;
                if (subGuiUnit == null) continue;
                //Добавляем введенный сигнал
                AddChild(subGuiUnit);

                subGuiUnit.ReadFromXml(subSrc, version);
            }
        }

        #endregion
    }
}
