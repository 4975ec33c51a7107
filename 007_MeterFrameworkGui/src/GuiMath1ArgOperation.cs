/*
 * Wraps a single-input math function (sign, absolute value, derivative or integral) as a GUI math
 * unit. The operation value picks the displayed caption by indexing OperationCaptions with the
 * enum's integer value. It also picks the core function, which CreateMathFunction builds from the
 * first input signal each time the operation changes. The constructor fixes the core unit at one
 * input before assigning the operation. XML reading restores base state and inputs through the
 * base class before restoring the operation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;
using MeterFramework.Gui.Mathematics;

namespace MeterFramework.Gui
{
    /// <summary>
    /// 1-аргументная математическая операция
    /// </summary>
    [Guid("005cb2a0-1f75-45e7-9439-64623dc42862")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMath1ArgOperation : GuiMathUnit
    {
        #region Классы
        #region Captions
        /// <summary>
        /// Indexed by the integer value of EnumMathOperation, so the array must keep ten entries in
        /// this order; Derivative = 8 reads the entry at index 8 and Integral = 9 reads the last
        /// one.
        /// </summary>
        public static string[] OperationCaptions = new string[]{
			GuiResources.GuiMsgNotSet,			//None
			"SIGN",			//Sign
			GuiResources.GuiMathABS,		//Abs
			"LOG10",		//Log10
			GuiResources.GuiParamMean,			//Mean
			GuiResources.GuiMathMin,			//Min
			GuiResources.GuiMathMax,			//Max
			GuiResources.GuiParamPtp,			//Diff
			GuiResources.GuiMathDerivative,		//Derivative
			GuiResources.GuiParamIntеgral		//Integral
		};
        #endregion
        #endregion

        #region Типы
        /// <summary>
        /// Типы математических операций
        /// </summary>
        public enum EnumMathOperation
        {
            /// <summary>
            /// These numeric values are used directly as indexes into OperationCaptions, so
            /// changing one changes which caption the operation and its add command show.
            /// </summary>
            Undefined = 0,
            Sign = 1,
            Abs = 2,
            Derivative = 8,
            Integral = 9
        }
        #endregion

        #region Поля
        /// <summary>
        /// Тип операции
        /// </summary>
        private EnumMathOperation _Operation;
        #endregion

        #region Конструкторы, деструкторы
        /// <summary>
        /// Создаёт объект класса "1-аргументная\г математическая операция"
        /// </summary>
        /// <param name="measurement">Объект-измерение, к которому привязан создаваемый объект</param>
        public GuiMath1ArgOperation(GuiMeasurement measurement, CoreMathUnit coreMath, EnumMathOperation operation)
            : base(measurement, coreMath)
        {
            // The single input is set before the operation, so the setter's CreateMathFunction
            // call sees the one input signal.
            CoreMath.SetInputsCount(1);
            Operation = operation;
            // Name and type both come from the caption; the type is assigned here as well because
            // the setter returns without doing anything when the operation is Undefined, which is
            // also the field's initial value.
            _Name = OperationCaptions[(int)_Operation];
            _ObjectType = OperationCaptions[(int)_Operation];
        }

        public GuiMath1ArgOperation(GuiMeasurement measurement, CoreMathUnit coreMath)
            : this(measurement, coreMath, EnumMathOperation.Undefined)
        { }

        /// <summary>
        /// Создаёт объект класса "1-аргументная математическая операция"
        /// </summary>
        /// <param name="measurement">Объект-измерение, к которому привязан создаваемый объект</param>
        /// <param name="operation">Тип математической операции</param>
        public GuiMath1ArgOperation(GuiMeasurement measurement, EnumMathOperation operation)
            : this(measurement, null, operation)
        { }
        #endregion

        #region Внутренние методы
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            // An empty argument list passes a null argument into the function. Undefined, or any
            // value without a case, returns null, and the setter then stores that null as
            // CoreMath.MathFunction.
            var arg = args.FirstOrDefault();
            switch (_Operation)
            {
                case EnumMathOperation.Sign:
                    return new MF_Sign(arg);
                case EnumMathOperation.Abs:
                    return new MF_1ArgMath(arg, Math.Abs);
                case EnumMathOperation.Derivative:
                    return new MF_Derivative(arg);
                case EnumMathOperation.Integral:
                    return new MF_Integral(arg);
                default:
                    return null;
            }
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Получает/устанавливает тип математической операции
        /// </summary>
        [Browsable(false)]
        public EnumMathOperation Operation
        {
            get { return _Operation; }
            set
            {
                // An equal value returns early, so reassigning the current operation neither
                // updates the type text nor rebuilds the core function.
                if (Operation == value) return;
                _Operation = value;
                _ObjectType = OperationCaptions[(int)_Operation];
                // Replaces the core function with one built from the current input signal
                // wrappers.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }
        #endregion

        #region Методы
        public override bool GetEnabledOfProperty(string propertyName)
        {
            // The operation always has one input, so the input count is disabled here, in addition
            // to being hidden by the base class while _InputCountsIsFixed is true.
            if (propertyName == "InputCount") return false;
            return base.GetEnabledOfProperty(propertyName);
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            XMLLib.AddXmlNode(dest, "Operation", Operation);
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            // Base state and inputs are read first; setting Operation then rebuilds the core
            // function from those inputs, but only if the stored value differs from the current
            // one.
            base.ReadFromXml(src, version);
            var nd = XMLLib.GetXmlNode(src, "Operation");
            // A missing Operation node leaves the current operation unchanged; Undefined is passed
            // as the fallback for the conversion.
            if (nd != null)
                Operation = (EnumMathOperation)XMLLib.NodeToEnum(nd, EnumMathOperation.Undefined);
        }
        #endregion
    }
}
