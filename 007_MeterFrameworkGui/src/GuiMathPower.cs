/*
 * Builds a power function from pairs of inputs: each phase multiplies its two inputs, and with
 * more than one phase the products are summed. PhaseCount drives InputCount as twice the phase
 * count, limited to 1 to 3 phases. The output units default to watts.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;
using MeterFramework.Gui.Localization;
using System.ComponentModel;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Класс, представляющий Gui-представление математической функции, возвращающей мощность
    /// </summary>
    [Guid("8A41FF90-3B00-4E40-8C9E-5C24E22E4FBF")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathPower : GuiMathUnit
    {
        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coreMath">Ссылка на соответствующий GUI_математической функции ядровой объект</param>
        public GuiMathPower(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, coreMath)
        {
            _Name = "Мощность";
            _ObjectType = "Мощность";

            //Тип выхода CoreObject по умолчанию
            PhaseCount = 1;
            CoreMath.DefUnits = "Вт";
        }

        /// <summary>
        /// Конструктор, предназначенный для WUnitXmlSerialization
        /// </summary>
        /// <param name="measurement"></param>
        public GuiMathPower(GuiMeasurement measurement)
            : this(measurement, null)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Inputs are paired as (0,1), (2,3) and (4,5), so two phases give a0*a1 + a2*a3. The
        /// arguments are copied to an array once so each can be indexed. args must supply at least
        /// 2*PhaseCount items.
        /// </summary>
        protected override ICoreMathFunction CreateMathFunction(System.Collections.Generic.IEnumerable<ICoreMathFunction> args)
        {
            var argArr = args.ToArray(); //чтобы не вычислялось несколько раз
            var products = new ICoreMathFunction[PhaseCount];
            for (int i = 0; i < PhaseCount; i++)
            {
                products[i] = new MF_NArgsMath(
                    argArr[i * 2],
                    argArr[i * 2 + 1],
                    (x1, x2) => x1 * x2
                );
            }

            ICoreMathFunction f = products[0];
            if (PhaseCount > 1)
                f = new MF_NArgsMath(products, (x1, x2) => x1 + x2);

            return f;
        }

        public override bool GetVisibleOfProperty(string propertyName)
        {
            // InputCount is hidden because PhaseCount sets it.
            if (propertyName == "InputCount") //реально только чтение (абстрактный интерфейс)
                return false;

            return base.GetVisibleOfProperty(propertyName);
        }

        #endregion

        #region Свойства

        [Localizable(true)]
        [Category("Settings")]
        public int PhaseCount
        {
            get { return InputCount/2; }
            // Stored as InputCount = 2*value bounded to 2..6. Setting 5 gives 10, bounded to 6, so
            // PhaseCount reads 3; setting 0 gives 2, so it reads 1.
            set { InputCount = MathLib.Bound(2*value, 2, 6); }
        }

        #endregion
    }
}
