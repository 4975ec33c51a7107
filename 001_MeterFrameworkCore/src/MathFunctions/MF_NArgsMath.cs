using System.Collections.Generic;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Арифметическая функция с множеством входных данных.
    /// </summary>
    public class MF_NArgsMath : MF_NArgsOperation
    {
        /// <summary>
        /// Арифметическая операция.
        /// </summary>
        DelegateMF_NArgOperation _Operation;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        /// <param name="operation">Арифметическая операция.</param>
        public MF_NArgsMath(ICoreMathFunction arg1, ICoreMathFunction arg2,
            DelegateMF_NArgOperation operation)
            : base(arg1, arg2)
        {
            _Operation = operation;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="args">Входные параметры.</param>
        /// <param name="operation">Арифметическая операция.</param>
        public MF_NArgsMath(IEnumerable<ICoreMathFunction> args, DelegateMF_NArgOperation operation) : base(args)
        {
            _Operation = operation;
        }

        /// <summary>
        /// Применить арифметическую операцию к данным.
        /// </summary>
        /// <param name="args">Входные данные.</param>
        /// <returns>Результат.</returns>
        protected override float Calculate(float[] args)
        {
            // The operation is folded from left to right, so an operation that is not associative,
            // such as subtraction, gives ((a0 op a1) op a2). The argument array must hold at least
            // one value.
            float result = args[0];
            for (int i = 1; i < args.Length; i++)
            {
                result = _Operation(result, args[i]);
            }
            return result;
        }
    }
}
