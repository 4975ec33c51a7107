using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Класс, представляющий Gui-представление математической функции, возвращающей скорость изменения сигнала
    /// </summary>
    [Guid("10BAFD73-91D6-4B32-A7CB-6C82B441D37D")]
    [TypeDescriptionProvider(typeof (ExtTypeDescriptionProvider))]
    public class GuiMathSpeed : GuiMathUnit
    {
        /// <summary>
        /// Fixed number of smoothing passes before differentiation, unlike the settable PassCount
        /// of smoothing.
        /// </summary>
        private const int PassCount = 3;

        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coreMath">Ссылка на соответствующий GUI_математической функции ядровой объект</param>
        public GuiMathSpeed(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, coreMath)
        {
            _Name = "Скорость";
            _ObjectType = "Скорость";

            CoreMath.SetInputsCount(1);

            //Добавляем математическую функцию
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
        }

        /// <summary>
        /// Конструктор, предназначенный для WUnitXmlSerialization
        /// </summary>
        public GuiMathSpeed(GuiMeasurement measurement)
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
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            ICoreMathFunction arg = args.FirstOrDefault();

            // The input goes through three 5-point first-order least-squares smoothings before the
            // derivative, to reduce noise in it.
            ICoreMathFunction f1 = CreateSmoothingFunction(arg);
            for (int i = 1; i < PassCount; i++)
                f1 = CreateSmoothingFunction(f1);

            f1 = new MF_Derivative(f1);

            return f1;
        }

        private ICoreMathFunction CreateSmoothingFunction(ICoreMathFunction arg)
        {
            return new MF_MNK1Smoothing(arg, MF_MNK1Smoothing.EnumSize.S5);
        }

        #endregion

        public override bool GetEnabledOfProperty(string propertyName)
        {
            if (propertyName == "InputCount") //реально только чтение (абстрактный интерфейс)
                return false;

            return base.GetEnabledOfProperty(propertyName);
        }
    }

    /// <summary>
    /// Acceleration is speed with one more derivative.
    /// </summary>
    internal class GuiMathAcceleration : GuiMathSpeed
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coreMath">Ссылка на соответствующий GUI_математической функции ядровой объект</param>
        public GuiMathAcceleration(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, coreMath)
        {
            _Name = "Ускорение";
            _ObjectType = "Ускорение";

            // The base constructor has already built the speed function; it is rebuilt here with
            // the overridden method.
            CoreMath.SetInputsCount(1);

            //Добавляем математическую функцию
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
        }

        /// <summary>
        /// Конструктор, предназначенный для WUnitXmlSerialization
        /// </summary>
        public GuiMathAcceleration(GuiMeasurement measurement)
            : this(measurement, null)
        {
        }

        /// <summary>
        /// Создает MathFunction по заданным аргументам
        /// </summary>
        /// <param name="args">IEnumerable&lt;ICoreMathFunction&gt;- перечисление из ICoreMathFunction ряда функций</param>
        /// <returns></returns>
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            // A second derivative on top of the smoothed first derivative; no smoothing between
            // the two derivatives.
            return new MF_Derivative(base.CreateMathFunction(args));
        }
    }
}
