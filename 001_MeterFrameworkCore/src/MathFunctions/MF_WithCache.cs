using System;
using System.Collections.Generic;
using System.Linq;
using Altalia.Signals;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
	// Базовый класс математической переменной, которая поддерживает кеширование
	public abstract class MF_WithCache : ICoreMathFunction
	{
		// Размер буфера кеша по умолчанию
		private const int DefaultCacheSize = 256;
		// Размер максимальной порции отсчетов, вычисляемых за раз
		protected const int MaxPortionSize = 16;
		// Кеш
		protected QueueCache<DataSample> _Cache;

		// Конструктор
		protected MF_WithCache()
		{
			Init();
		}

		// Инициализация
		private void Init()
		{
			// Fixed-size queue; samples beyond 256 are kept or dropped as QueueCache decides.
			_Cache = new QueueCache<DataSample>(DefaultCacheSize);
		}

		// Сброс в исходное состояние
		public virtual void Reset()
		{
			_Cache.Clear();
		}

		// Контроль наличия данных
		public bool HasData
		{
			get { return !IsEmpty; }
		}

		// Контроль пустоты
		public bool IsEmpty
		{
			get { return _Cache.IsEmpty; }
		}

		// Абсолютный индекс первого отсчета
		public long FirstIndex
		{
			// Indexes are absolute (linear), so they stay valid as old samples leave the cache.
			get { return _Cache.HeadLinear; }
		}

		// Следующий индекс последнего скопированного отсчета функции
		public long NextLastIndex
		{
			get { return _Cache.NextTailLinear; }
		}

		// Функция вычисления отсчета с заданным индексом
		public DataSample GetSample(long index)
		{
			return _Cache.GetByLinear(index);

		}

		// Данные в кеше - имитация свойства
		public IEnumerable<DataSample> Data
		{
			get { return _Cache; }
		}

		// Функция расчета очередной порции отсчетов
		public int NextSamples(int count)
		{
			int count_sum = 0;

			while (count > 0)
			{
				// Work is split into portions of at most 16; a portion that yields nothing ends
				// the loop early.
				int count_got = InnerNextSample(Math.Min(MaxPortionSize, count));
				if (count_got == 0)
					break;
				count_sum += count_got;
				count -= count_got;
			}

			return count_sum;
		}

		// Функция проверки необходимости вычисления очередного отсчета и его вычисления
		protected abstract int InnerNextSample(int count);

		// Количество элементов в кэше
		public int CountInCache
		{
			get { return _Cache.Count; }
		}

		// Доступ к кешу снаружи
		public DataSample LastInCache(int idx)
		{
			// idx counts back from the newest sample: 0 is the last one.
			return _Cache[CountInCache - 1 - idx];
		}

		public DataSample FirstInCache(int idx)
		{
			return _Cache[idx];
		}

		public bool FastSearchByTime
		{
			get { return false; }
		}

		public long FindSampleIndexByTime(double time)
		{
			// No time index is kept; callers must check FastSearchByTime, which is false, before
			// relying on this.
			return -1;

		}
	}
}
