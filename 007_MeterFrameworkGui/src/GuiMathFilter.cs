using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;
using MeterFramework.Gui.Localization;
using System.Xml;
using ValreNor.Xml;

namespace MeterFramework.Gui
{

    /// <summary>
    /// Класс, представляющий Gui-представление математической функции, возвращающей сглаженный сигнал
    /// </summary>
    [Guid("1F98BDC5-075D-48BA-8A29-F5385D7F3ECE")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathFilter : GuiMathUnit
    {
        #region Поля

        private MF_ExpFilter _mathFunction;

        #endregion

        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coreMath">Ссылка на соответствующий GUI_математический функции ядровой объект</param>
        public GuiMathFilter(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, coreMath)
        {
            // One input only.
            CoreMath.SetInputsCount(1);

            _Name = "ФНЧ";
            _ObjectType = "ФНЧ";

            //Добавляем математическую функцию
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
        }

        /// <summary>
        /// Конструктор, предназначенный для WUnitXmlSerialization
        /// </summary>
        /// <param name="measurement"></param>
        public GuiMathFilter(GuiMeasurement measurement)
            : this(measurement, null)
        {
        }
        #endregion

        #region Методы

        /// <summary>
        /// Создает MathFunction по заданным аргументам
        /// </summary>
        /// <param name="args">IEnumerable&lt;ICoreMathFunction&gt;- перечисление из ICoreMathFunction ряда функций</param>
        /// <returns></returns>
        protected override ICoreMathFunction CreateMathFunction(System.Collections.Generic.IEnumerable<ICoreMathFunction> args)
        {
            ICoreMathFunction arg = args.FirstOrDefault();

            // The created function is kept so Fcut can be read and set later; each rebuild
            // replaces it.
            _mathFunction = new MF_ExpFilter(arg);
            // Filter mode makes the exponential filter use a cutoff frequency.
            _mathFunction.Mode = MF_ExpFilter.EnumExpFilterMode.Filter;
            return _mathFunction;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Частота обрезания ФНЧ
        /// </summary>
        [Localizable(true)]
        public string Fcut
        {
            // Shown as text with the "Гц" unit and parsed back the same way.
            get { return ValreNor.FloatNumberFormatter.ToString(_mathFunction.Fcut, "Гц"); }
            set
            {
                double fcut = ValreNor.FloatNumberFormatter.ToDouble(value, "Гц");
                ApplyFcut(fcut);
            }
        }

        #endregion

        /// <summary>
        /// Применяет fcut.
        /// вынесено для использования кроме Fcut
        /// </summary>
        /// <param name="fcut"></param>
        private void ApplyFcut(double fcut)
        {
            // Exact equality skips recalculation when the value hasn't changed.
            if (_mathFunction.Fcut == fcut) return;
            _mathFunction.Fcut = fcut;
            // Tells the core the data changed, so the output is recalculated with the new cutoff.
            CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            XMLLib.AddXmlNode(dest, "Fcut", _mathFunction.Fcut);
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            XmlNode node = XMLLib.GetXmlNode(src, "Fcut");
            // A missing node keeps the filter's current cutoff.
            if (node != null)
                ApplyFcut(XMLLib.NodeToDouble(node));
        }
    }
}
