using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    /// <summary>
    /// GUI-блок, производящий суммирование, вычитание, умножение или деление нескольких входных сигналов.
    /// </summary>
    [Guid("11F2F036-8E21-4498-AD56-A25B658EE671")]
    [System.ComponentModel.TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathNArgOperation : GuiMathUnit
    {
        /// <summary>
        /// Операция.
        /// </summary>
        public enum EnumMathOperation
        {
            Undefined,          // Не определено
            Summation,          // Суммирование
            Subtraction,        // Вычитание
            Multiplication,     // Умножение
            Division,           // Деление
        };

        // Captions for each one of the above operations
        public static string[] OperationCaptions = new string[] { GuiResources.GuiMsgNotSet, GuiResources.GuiMathSum, 
            GuiResources.GuiMathSub, GuiResources.GuiMathMult, GuiResources.GuiMathDiv, 
            GuiResources.GuiMathMin, GuiResources.GuiMathMax, GuiResources.GuiParamMean };

        private EnumMathOperation _Operation;

        /// <summary>
        /// Создает GUI-блок, производящий суммирование, вычитание, умножение или деление нескольких входных сигналов.
        /// </summary>
        /// <param name="measurement">Обрабатываемый протокол.</param>
        /// <param name="coreMath">Соответствующий тип обработки.</param>
        /// <param name="operation">Операция.</param>
        public GuiMathNArgOperation(GuiMeasurement measurement, CoreMathUnit coreMath, EnumMathOperation operation)
            : base(measurement, coreMath)
        {
            // Lets the user change how many inputs the block has, starting with two.
            _InputCountsIsFixed = false;
            CoreMath.SetInputsCount(2);
            // Goes through the setter so the captions and the math function are set together. The
            // setter returns early for Undefined, because the field already holds that value.
            this.Operation = operation;

            // Set after Operation so the initial name matches the chosen operation's caption.
            _Name = OperationCaptions[(int)_Operation];
            _ObjectType = OperationCaptions[(int)_Operation];
        }

        /// <summary>
        /// Создает GUI-блок, производящий суммирование, вычитание, умножение или деление нескольких входных сигналов.
        /// </summary>
        /// <param name="measurement">Обрабатываемый протокол.</param>
        /// <param name="operation">Операция.</param>
        public GuiMathNArgOperation(GuiMeasurement measurement, EnumMathOperation operation)
            : this(measurement, null, operation)
        { }

        /// <summary>
        /// Создает GUI-блок, производящий суммирование, вычитание, умножение или деление нескольких входных сигналов.
        /// </summary>
        /// <param name="measurement">Обрабатываемый протокол.</param>
        /// <param name="coreMath">Соответствующий тип обработки.</param>
        public GuiMathNArgOperation(GuiMeasurement measurement, CoreMathUnit coreMath)
            : this(measurement, coreMath, EnumMathOperation.Undefined)
        { }


        /// <summary>
        /// Создает функцию для обработки входных сигналов.
        /// </summary>
        /// <param name="args">Входные сигналы.</param>
        /// <returns>Результат выполнения операции.</returns>
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            switch (_Operation)
            {
                case EnumMathOperation.Summation:
                    // The binary lambda is applied across all inputs by MF_NArgsMath. For
                    // subtraction and division the order of the inputs matters.
                    return new MeterFramework.Core.MathFunctions.MF_NArgsMath(args, (x1, x2) => { return x1 + x2; });
                case EnumMathOperation.Subtraction:
                    return new MeterFramework.Core.MathFunctions.MF_NArgsMath(args, (x1, x2) => { return x1 - x2; });
                case EnumMathOperation.Multiplication:
                    return new MeterFramework.Core.MathFunctions.MF_NArgsMath(args, (x1, x2) => { return x1 * x2; });
                case EnumMathOperation.Division:
                    return new MeterFramework.Core.MathFunctions.MF_NArgsMath(args, (x1, x2) => { return x1 / x2; });
                // Undefined gives no function, so the block produces nothing until an operation is
                // chosen.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Задает или возвращает выполняемую операцию.
        /// </summary>
        public EnumMathOperation Operation
        {
            get { return _Operation; }
            set
            {
                // Skipping an unchanged value avoids rebuilding the math function.
                if (this.Operation == value) return;
                _Operation = value;
                _ObjectType = OperationCaptions[(int)_Operation];
                // Rebuilds the function over the current inputs whenever the operation changes.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }


        #region XML serialization

        public override void WriteToXml(System.Xml.XmlNode dest)
        {
            base.WriteToXml(dest);
            XMLLib.AddXmlNode(dest, "Operation", this.Operation);
        }

        public override void ReadFromXml(System.Xml.XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            System.Xml.XmlNode node = XMLLib.GetXmlNode(src, "Operation");
            // Files without an Operation node keep the operation given at construction.
            if (node != null)
                this.Operation = (EnumMathOperation)XMLLib.NodeToEnum(node, EnumMathOperation.Undefined);
        }

        #endregion
        

    }
}
