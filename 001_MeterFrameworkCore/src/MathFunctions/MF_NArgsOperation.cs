using System;
using System.Linq;
using System.Collections.Generic;
using Altalia.Signals;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
	// Базовый класс математической переменной, выполняющей операцию над несколькими аргументами
	public abstract class MF_NArgsOperation : MF_WithCache
	{
		// Аргументы
		private ICoreMathFunction[] _Arguments;
		// Фронты аргументов
		private ArgsFront _ArgsFront;
		// Позиции аргументов
		private long[] _CurPos;
		// Текущие отсчеты
		private DataSample[] _CurSamples = new DataSample[2];
		// Нужна ли для данной операции интерполяция
		protected EnumSamplingInterpolation _InterpolationType
			=EnumSamplingInterpolation.Intersect;

		// Конструктор
		protected MF_NArgsOperation(ICoreMathFunction arg1, ICoreMathFunction arg2)
		{
			_Arguments = new[] { arg1, arg2 };
			Init();
		}

		// Конструктор
		protected MF_NArgsOperation(IEnumerable<ICoreMathFunction> args)
		{
			// The sequence is copied, so later changes to it do not affect the argument list.
			_Arguments = args.ToArray();
			Init();
		}

		// Сброс текущих позиций
		private void ResetCurPositions()
		{
			_CurPos = null;
		}

		private void InitCurSamples()
		{
			// Positions are created lazily after a reset so they always match the argument count.
			if (_CurPos == null)
				_CurPos = new long[_Arguments.Length];
		}

		// Инициализация
		private void Init()
		{
			_ArgsFront = new ArgsFront(_Arguments);
			ResetCurPositions();
		}

		// Сброс в исходное состояние
		public override void Reset()
		{
			// Own cache first, then the arguments, then positions and fronts, so the next pass
			// restarts every argument from its beginning.
			base.Reset();

			foreach (var arg in _Arguments)
				arg.Reset();
			ResetCurPositions();
			_ArgsFront.Init();
		}

		// Обновление информации о текущих отсчетах
		private void UpdateCurSamples()
		{
			// Изменяем размерность при необходимости
			Array.Resize(ref _CurSamples, _Arguments.Length);

			//Заполняем массива с отсчетами
			for (int i = 0; i < _Arguments.Length; i++)
				_CurSamples[i] = _Arguments[i].GetSample(_CurPos[i]);
		}

		// Метод для непосредственного вычисления очередного отсчета. Возвращает true, если
		// очередной отсчет вычислен и помещен в кеш, и false, если вычисление невозможно.
		protected virtual bool InnerNextSample()
		{

			// Проверка наличия данных можно производить и здесь (до обновления фронтов,
			// а можно и не здесь, если данные доступны для вычисления всегда и аргументы
			// никогда не проснутся раньше, чем на один отсчет до нас...
			foreach (var arg in _Arguments)
			{
				// Each empty argument is asked for one sample; if any cannot give one, no result
				// is possible yet.
				if (arg.HasData)
					continue;
				if (arg.NextSamples(1) < 1)
					return false;
			}

			// Fronts are advanced until one can be computed; each success stores exactly one
			// sample.
			while (_ArgsFront.NextFront())
			{
				// Если можно записывать без интерполяции, т.е. все фронты равны
				if (_ArgsFront.FrontIsFlat())
				{
					//Возвращаем значение фронта
					_Cache.Enqueue(new DataSample(_ArgsFront.FrontTime, Calculate(_ArgsFront.GetFront())));
					return true;
				}

				// Выполнение операции в случае разрешенной интерполяции
				if ((_InterpolationType == EnumSamplingInterpolation.Intersect) &&
					 _ArgsFront.CanInterpolate)
				{
					// Вычисления значения переменной на интерполированной сетке
					_Cache.Enqueue(new DataSample(_ArgsFront.FrontTime, Calculate(_ArgsFront.GetFront())));
					// Возвращение вычисленного значения
					return true;
				}
			}
			// Fronts ran out: the caller treats this as the end of the available data.
			return false;
		}

		// Метод для непосредственного вычисления очередной порции отсчетов. 
		// Возвращает количество фактически вычисленных отсчетов (с учетом последних)
		protected override int InnerNextSample(int count)
		{
			// Цикл по вычисляемым отсчетам
			int i;
			for (i = 0; i < count; i++)
			{
				// Выполнение операции с текущим фронтом.
				// Если больше фронтов нет, прерывание расчетов
				if (!InnerNextSample()) break;
			}
			// Возвращение количество вычисленных отсчетов
			return i;
		}

		// Операция, которую выполняет математическая фукнция
		protected abstract float Calculate(float[] args);

		// Интерполяция аргументов операции
		/* На вход получает время, на которое нужно интерполировать аргументы */
		/* На выходе получает интерполированные показания аргументов */
		private float[] Interpolate(double time)
		{
			float[] retval = new float[_Arguments.Length];

			for (int i = 0; i < _Arguments.Length; i++)
			{
				// No earlier sample to interpolate from, so NaN marks the value as unknown.
				if (_CurPos[i] == 0)
				{
					retval[i] = float.NaN;
				}
				else
				{
					// Linear interpolation between the sample before the current position and the
					// current one.
					DataSample smp1 = _Arguments[i].GetSample(_CurPos[i] - 1);
					DataSample smp2 = _Arguments[i].GetSample(_CurPos[i]);
					retval[i] = (float)MathLib.Interpolate(time, smp1.Time, smp1.Value, smp2.Time, smp2.Value);
				}
			}
			return retval;
		}
	}
}
