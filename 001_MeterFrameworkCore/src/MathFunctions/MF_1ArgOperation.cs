using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
	// Базовый класс для унарных операций
	public abstract class MF_1ArgOperation : ICoreMathFunction
	{
		// Аргумент
		private readonly ICoreMathFunction _arg;

		// Конструктор
		public MF_1ArgOperation(ICoreMathFunction arg)
		{
			_arg = arg;
		}

		// Сброс в исходное состояние
		public void Reset()
		{
			_arg.Reset();
		}

		// Есть ли данные
		public bool HasData
		{
			get { return _arg.HasData; }
		}

		// Проверка пустоты
		public bool IsEmpty
		{
			get { return _arg.IsEmpty; }
		}

		// Индекс первого отсчета
		public long FirstIndex
		{
			get { return _arg.FirstIndex; }
		}

		// Следующий индекс последнего скопированного отсчета функции
		public long NextLastIndex
		{
			get { return _arg.NextLastIndex; }
		}

		// Вычисление отсчета с заданным индексом
		public DataSample GetSample(long index)
		{
			// Корректировка текущих показаний аргумента
			DataSample retval = _arg.GetSample(index);
			// Only Value goes through Calculate; the argument's Time is kept.
			retval.Value = Calculate(retval);
			return retval;
		}

		// Вычисление порции отсчетов
		public int NextSamples(int count)
		{
			// No cache here: the argument computes the samples and values are transformed lazily
			// on each GetSample.
			return _arg.NextSamples(count);
		}

		// Операция, которую выполняет математическая фукнция, кроме времени
		protected abstract float Calculate(DataSample value);

		public bool FastSearchByTime
		{
			get { return false; }
		}

		public long FindSampleIndexByTime(double time)
		{
			return -1;
		}
	}
}
