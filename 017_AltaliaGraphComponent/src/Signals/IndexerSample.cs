/*
 * Holds the minimum and maximum Y over a run of points, the positions where they occur and how
 * many points the run covers. Summaries are built point by point with Init and Update, by merging
 * other summaries with the IndexerSample overloads, or in one pass by a CalcSample overload over a
 * signal, a float array or an array of summaries.
 */
namespace Altalia.GraphComponent.Signals
{
    /// <summary>
    /// Структура для хранения индексированных данных
    /// </summary>
    public class IndexerSample
    {
        /// <summary>
        /// Максимальное значение Y на участке
        /// </summary>
        public float MaxValue;
        /// <summary>
        /// Минимальное значение Y на участке
        /// </summary>
        public float MinValue;
        /// <summary>
        /// Индекс данных с максимальным значением Y на участке
        /// </summary>
        public int MaxIdx;
        /// <summary>
        /// Индекс данных с минимальным значением Y на участке
        /// </summary>
        public int MinIdx;
        /// <summary>
        /// Число точек на участке
        /// </summary>
        public int Count;
        /// <summary>
        /// Инициализация участка единственным значением данных
        /// </summary>
        /// <param name="value">Значение данных</param>
        /// <param name="i">Индекс данных</param>
        public void Init(float value, int i)
        {
            // Init must come before any Update: a fresh instance holds zeros, so Update alone
            // would treat 0 as an extreme.
            Count = 1;
            MaxValue = MinValue = value;
            MaxIdx = MinIdx = i;
        }
        /// <summary>
        /// Добавление к участку значения данных
        /// </summary>
        public void Update(float value, int i)
        {
            Count++;
            // Strict comparisons keep the earliest position on ties, so values 3, 7, 7 at
            // positions 10, 11, 12 leave MaxIdx at 11.
            if (MaxValue < value)
            {
                MaxValue = value;
                MaxIdx = i;
            }
            if (MinValue > value)
            {
                MinValue = value;
                MinIdx = i;
            }
        }
        /// <summary>
        /// Copies another summary's fields, so merging into this one leaves the source unchanged.
        /// </summary>
        public void Init(IndexerSample value)
        {
            Count = value.Count;
            MaxValue = value.MaxValue;
            MinValue = value.MinValue;
            MaxIdx = value.MaxIdx;
            MinIdx = value.MinIdx;
        }
        /// <summary>
        /// Counts add up and the extremes keep the source's own positions, so positions stay in
        /// raw-point terms at every level; merging counts 10 and 10 gives 20.
        /// </summary>
        public void Update(IndexerSample value)
        {
            Count += value.Count;
            if (MaxValue < value.MaxValue)
            {
                MaxValue = value.MaxValue;
                MaxIdx = value.MaxIdx;
            }
            if (MinValue > value.MinValue)
            {
                MinValue = value.MinValue;
                MinIdx = value.MinIdx;
            }
        }

        /// <summary>
        /// Returns null for a non-positive count. Otherwise it reads count values from start, with
        /// no bounds check of its own, and stores positions as start plus offset, so a bin starting
        /// at 50 reports positions from 50 up.
        /// </summary>
        public static IndexerSample? CalcSample(IYXdx array, int start, int count)
        {
            if (count <= 0) return null;
            IndexerSample sample = new IndexerSample();
            sample.Count = 1;
            sample.MinValue = sample.MaxValue = array[start];
            sample.MinIdx = sample.MaxIdx = start;
            for (int i = 1; i < count; i++)
            {
                float value = array[start + i];
                sample.Count++;
                if (sample.MaxValue < value)
                {
                    sample.MaxValue = value;
                    sample.MaxIdx = start + i;
                }
                if (sample.MinValue > value)
                {
                    sample.MinValue = value;
                    sample.MinIdx = start + i;
                }
            }
            return sample;
        }
        /// <summary>
        /// The same pass as the overload above, over a plain float array.
        /// </summary>
        public static IndexerSample? CalcSample(float[] array, int start, int count)
        {
            if (count <= 0) return null;
            IndexerSample sample = new IndexerSample();
            sample.Count = 1;
            sample.MinValue = sample.MaxValue = array[start];
            sample.MinIdx = sample.MaxIdx = start;
            for (int i = 1; i < count; i++)
            {
                float value = array[start + i];
                sample.Count++;
                if (sample.MaxValue < value)
                {
                    sample.MaxValue = value;
                    sample.MaxIdx = start + i;
                }
                if (sample.MinValue > value)
                {
                    sample.MinValue = value;
                    sample.MinIdx = start + i;
                }
            }
            return sample;
        }
        /// <summary>
        /// MinIdx and MaxIdx are copied from the entries, so merging 100 entries of 10 points each
        /// gives Count 1000 with positions still in raw-point terms.
        /// </summary>
        public static IndexerSample? CalcSample(IndexerSample[] array, int start, int count)
        {
            if (count <= 0) return null;
            IndexerSample sample = new IndexerSample();
            // Count starts at array[start].Count, so the first entry contributes all of its
            // points.
            sample.Count = array[start].Count;
            sample.MinValue = array[start].MinValue;
            sample.MaxValue = array[start].MaxValue;
            sample.MinIdx = array[start].MinIdx;
            sample.MaxIdx = array[start].MaxIdx;
            for (int i = 1; i < count; i++)
            {
                IndexerSample value = array[start + i];
                sample.Count += value.Count;
                if (sample.MaxValue < value.MaxValue)
                {
                    sample.MaxValue = value.MaxValue;
                    sample.MaxIdx = value.MaxIdx;
                }
                if (sample.MinValue > value.MinValue)
                {
                    sample.MinValue = value.MinValue;
                    sample.MinIdx = value.MinIdx;
                }
            }
            return sample;
        }
    }
}
