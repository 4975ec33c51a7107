/*
 * Wraps a single-input smoothing function chosen by Operation: simple averaging, an exponential
 * filter, or one of three least-squares smoothers sized by PointCount. The chosen smoother is
 * applied PassCount times in a chain. Changing Operation, PassCount or PointCount rebuilds the
 * core function. The property browser shows PointCount only for the least-squares operations,
 * offers its allowed sizes through PointCountValues and disables InputCount. Only Operation is
 * written to and read from XML here.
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
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Класс, представляющий Gui-представление математической функции, возвращающей сглаженный сигнал
    /// </summary>
    [Guid("C6CA54C7-872D-49F4-8131-0B4B7E044EFD")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathSmoothing : GuiMathUnit
    {
        /// <summary>
        /// Member order must match OperationCaptions, which is indexed by the numeric value of the
        /// operation.
        /// </summary>
        public enum EnumMathOperation
        {
            Undefined,
            Simple,
            Exp,
            MNK1,
            MNK2,
            OMNK2
        }

        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coreMath">Ссылка на соответствующий GUI_математический функции ядровой объект</param>
        /// <param name="operation">операция</param>
        public GuiMathSmoothing(GuiMeasurement measurement, CoreMathUnit coreMath, EnumMathOperation operation)
            : base(measurement, coreMath)
        {
            // The core unit is fixed to one input before any function is built.
            CoreMath.SetInputsCount(1);
            // Operation is set before the name because the name is looked up in OperationCaptions
            // by the operation's index; MNK2 (4) takes the fifth caption.
            Operation = operation; //обязательно сначала задаем операцию, т.к. _Name зависит от операции
            _Name = OperationCaptions[(int)_Operation];

            //Добавляем математическую функцию
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
        }

        /// <summary>
        /// Конструктор, предназначенный для WUnitXmlSerialization
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="coreMath"></param>
        public GuiMathSmoothing(GuiMeasurement measurement, CoreMathUnit coreMath)
            : this(measurement, coreMath, EnumMathOperation.Undefined)
        {
        }

        /// <summary>
        /// Конструтктор для Gui Эдитора
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="operation"></param>
        public GuiMathSmoothing(GuiMeasurement measurement, EnumMathOperation operation)
            : this(measurement, null, operation)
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
            // Only the first input is used; with no inputs, arg is null.
            ICoreMathFunction arg = args.FirstOrDefault();

            ICoreMathFunction f1 = Create1MathFunction(arg);
            // Chains the passes: PassCount 3 gives S(S(S(arg))), where S is the current smoother.
            for (int i = 1; i < PassCount; i++)
                f1 = Create1MathFunction(f1);

            return f1;
        }

        /// <summary>
        /// Builds one smoothing stage for _Operation. For the least-squares kinds, PointCount is
        /// cast directly to their size enum, so its integer value is what that enum receives.
        /// </summary>
        private ICoreMathFunction Create1MathFunction(ICoreMathFunction arg)
        {
            ICoreMathFunction mathFunction;
            switch (_Operation)
            {
                case EnumMathOperation.Simple:
                    mathFunction = new MF_SimpleSmoothing(arg);
                    break;
                case EnumMathOperation.Exp:
                    mathFunction = new MF_ExpFilter(arg);
                    break;
                case EnumMathOperation.MNK1:
                    mathFunction = new MF_MNK1Smoothing(arg, (MF_MNK1Smoothing.EnumSize)PointCount);
                    break;
                case EnumMathOperation.MNK2:
                    mathFunction = new MF_MNK2Smoothing(arg, (MF_BaseMNK2Smoothing.EnumSize)PointCount);
                    break;
                case EnumMathOperation.OMNK2:
                    mathFunction = new MF_OMNK2Smoothing(arg, (MF_BaseMNK2Smoothing.EnumSize)PointCount);
                    break;
                // Undefined, or any value not listed, produces no function.
                default:
                    mathFunction = null;
                    break;
            }
            return mathFunction;
        }

        #endregion

        //операция, выполняемая сглаживанием (<b>Simple</b> - простое сглаживание среднего, <b>Expo</b> - экспоненциальное сглаживание)
        public EnumMathOperation Operation
        {
            get { return _Operation; }
            set
            {
                // An equal value returns early without a rebuild. The display name is not changed
                // here.
                if (Operation == value) return;

                _Operation = value;
                // Rebuilds from the core inputs so that the new operation takes effect at once.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }

        /// <summary>
        /// Кол-во проходов сглаживания данной функции. 
        /// Позволяет улучшить датчик при повышенной зашумлености.
        /// </summary>
        [Localizable(true)]
        [Category("Smoothing")]
        public int PassCount
        {
            get { return _PassCount; }
            set
            {
                // The early exit compares against the raw value before bounding: setting 8 stores
                // 5, and setting 8 again rebuilds once more.
                if (PassCount == value) return;

                // Limited to 1..5 passes, so 0 becomes 1 and 8 becomes 5.
                _PassCount = MathLib.Bound(value, 1, 5);
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }

        /// <summary>
        /// Window size for the least-squares smoothers. The default of 5 appears in every list that
        /// PointCountValues offers for them.
        /// </summary>
        [Localizable(true)]
        [Category("Smoothing")]
        [TypeConverter(typeof(Int32ValuesTypeConverter))]
        public int PointCount
        {
            get { return _PointCount; }
            set
            {
                if (PointCount == value) return;

                _PointCount = value;
                // The function is rebuilt on each change because the size is passed to the
                // smoother when it is constructed.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }


        /// <summary>
        /// Choices for PointCount by operation: 3, 5 and 7 for MNK1, and 5, 7 and 9 for MNK2 and
        /// OMNK2. A new list is returned on each call.
        /// </summary>
        [Browsable(false)]
        public List<int> PointCountValues
        {
            get
            {
                switch (_Operation)
                {
                    case EnumMathOperation.MNK1:
                        return new List<int> { 3, 5, 7 };

                    case EnumMathOperation.MNK2:
                    case EnumMathOperation.OMNK2:
                        return new List<int> { 5, 7, 9 };
                }
                // Other operations have no point-count choices, matching PointCount being hidden
                // for them.
                return new List<int>();
            }
        }


        /// <summary>
        /// Множество для Operation
        /// </summary>
        public static string[] OperationCaptions = new[]
        {
            "Не задана",
            "Сглаживание",
            "Сглаживание(ФВЧ)",
            "Сглаживание (МНК 1-го порядка)",
            "Сглаживание (МНК 2-го порядка)",
            "Сглаживание (ОМНК 2-го порядка)"
        };

        #region Переопределенные методы Gui части

        public override bool GetVisibleOfProperty(string propertyName)
        {
            // PointCount is visible only for the three least-squares operations.
            if (propertyName == "PointCount")
                return _Operation == EnumMathOperation.MNK1 || _Operation == EnumMathOperation.MNK2 || _Operation == EnumMathOperation.OMNK2;

            return base.GetVisibleOfProperty(propertyName);
        }

        public override bool GetEnabledOfProperty(string propertyName)
        {
            // InputCount is disabled because the unit is fixed to one input.
            if (propertyName == "InputCount") //реально только чтение (абстрактный интерфейс)
                return false;

            return base.GetEnabledOfProperty(propertyName);
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            // Only the operation is stored at this level; PassCount and PointCount are not written
            // here.
            XMLLib.AddXmlNode(dest, "Operation", Operation);
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            XmlNode opNode = XMLLib.GetXmlNode(src, "Operation");
            // A missing node keeps the current operation, and Undefined is passed as the fallback
            // when the node is read. Assigning through the property rebuilds the function.
            if (opNode != null)
                Operation = (EnumMathOperation)XMLLib.NodeToEnum(opNode, EnumMathOperation.Undefined);
        }

        #endregion

        #region Поля

        /// <summary>
        /// Defaults: no operation, one pass and a window of 5 points.
        /// </summary>
        private EnumMathOperation _Operation = EnumMathOperation.Undefined;
        private int _PassCount = 1;
        private int _PointCount = 5;

        #endregion
    }
}
