using System;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Для использования простейших операций над отсчетами: например Min, Abs
    /// </summary>
    public class MF_1ArgMath : MF_1ArgOperation
    {
        private DelegateMF_1ArgOperation _Operation;
        public MF_1ArgMath(ICoreMathFunction arg,DelegateMF_1ArgOperation operation) : base(arg)
        {
            _Operation = operation;
        }
        protected override float Calculate(Altalia.Signals.DataSample value)
        {
            return _Operation(value.Value);
        }
    }
    /// <summary>
    /// Функция для определения что значение положительное(1), отрицательное(-1) или равно 0
    /// </summary>
    public class MF_Sign : MF_1ArgOperation
    {
        public MF_Sign(ICoreMathFunction arg) : base(arg)
        {
        }
        protected override float Calculate(Altalia.Signals.DataSample value)
        {
            // Math.Sign throws on NaN values.
            if (double.IsNaN(value.Value))
                return float.NaN;
            return Math.Sign(value.Value);
        }
    }
    /// <summary>
    /// Функция для получния времени отсчета
    /// </summary>
    public class MF_Time : MF_1ArgOperation
    {
        public MF_Time(ICoreMathFunction arg) : base(arg)
        {
        }
        protected override float Calculate(Altalia.Signals.DataSample value)
        {
            // Time is narrowed to float, so precision is lost for large times.
            return (float)value.Time;
        }
    }
}
