/*
 * Builds a pyramid of min/max summaries over a signal's Y values, so a long range can be
 * summarised without visiting every point. The base level, made by the public constructor and
 * Update, splits the signal into consecutive bins of BinSize points. Each level that gets data
 * builds a coarser level in NextIndexer that merges 100 of its entries; the chain ends at a level
 * with fewer than 100 entries to merge, which stays empty. GetIndexerSample walks this chain,
 * taking the largest aligned blocks first and finer entries for the rest.
 */
using Altalia.Common;
using Altalia.Globalization;
using Altalia.Signals;
using Altalia.Themes;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Signals
{
    /// <summary>
    /// Класс для индексации отображаемого массива данных
    /// </summary>
    public class ArrayIndexerF
    {
        List<IndexerSample>? _samples;
        public ArrayIndexerF? NextIndexer;
        IYXdx? _signal;
        ArrayIndexerF? _indexer;
        public int BinSize { get; }
        public int BinSizeGlobal { get; }
        public int Length => _samples?.Count ?? 0;
        public IndexerSample this[int i] => _samples![i];
        public bool HasData => Length > 0;


        public ArrayIndexerF(IYXdx signal, int bin)
        {
            BinSize = bin;
            _signal = signal;
            _indexer = null;
            BinSizeGlobal = bin;
            Init();
        }
        protected ArrayIndexerF(ArrayIndexerF indexer, int bin)
        {
            BinSize = bin;
            _signal = null;
            _indexer = indexer;
            // Each entry at this level covers BinSizeGlobal raw points: with a base bin of 10, the
            // next level covers 1000 and the one after 100000.
            BinSizeGlobal = _indexer!.BinSizeGlobal * bin;
            InitFromIndexer();
        }
        /// <summary>
        /// Создание индексера отображаемых данных на основе существующего индексера
        /// </summary>
        public void InitFromIndexer()
        {
            _samples = null;
            if (_indexer!.Length < BinSize)
            {
                _samples = null;
                NextIndexer = null;
                return;
            }
            // Integer division drops trailing entries that do not fill a whole bin, so 250 entries
            // with BinSize 100 give 2 samples.
            int length = _indexer.Length / BinSize;
            _samples = new List<IndexerSample>(length);

            for (int i = 0; i < length; i++)
            {
                int index = i * BinSize;
                var sample = new IndexerSample();
                sample.Init(_indexer[index]);
                for (int j = 1; j < BinSize; j++)
                {
                    sample.Update(_indexer[index + j]);
                }
                _samples.Add(sample);
            }
            NextIndexer = new ArrayIndexerF(this, 100);
        }

        /// <summary>
        /// Создание индексера отображаемых данных по массиву данных
        /// </summary>
        public void Init()
        {
            _samples = null;
            NextIndexer = null;
            Update();
        }
        /// <summary>
        /// Перестроение индексера отображаемых данных
        /// </summary>
        public void Update()
        {
            if (_signal!.Length < BinSize)
            {
                _samples = null;
                NextIndexer = null;
                return;
            }

            _samples = new List<IndexerSample>() { IndexerSample.CalcSample(_signal.Yarray, 0, BinSize) };

            // Only whole bins are summarised, so a tail shorter than BinSize gets no entry; for
            // example, the last 7 of 107 points with BinSize 10.
            for (int indexStart = BinSize; _signal.Length - indexStart >= BinSize; indexStart += BinSize)
            {
                _samples.Add(IndexerSample.CalcSample(_signal.Yarray, indexStart, BinSize));
            }
            // A rebuild recreates the whole coarser chain from the new samples.
            NextIndexer = new ArrayIndexerF(this, 100);
        }
        /// <summary>
        /// Получить сэмпл на основе выбранного участка.
        /// </summary>
        /// <param name="start">Начиная с какого значения в данном bin'e получить участок.</param>
        /// <param name="count">Количество элементов участка.</param>
        /// <returns></returns>
        public IndexerSample? GetIndexerSample(int start, int count)
        {
            if(!HasData) return null;
            // A request must start on this level's bin boundary and span at least one bin;
            // otherwise null tells the caller to use a finer level.
            if (start % BinSizeGlobal != 0) return null;
            if (count < BinSizeGlobal) return null;

            // A coarser level is tried first. The merge goes into a copy, so the stored entries
            // stay as they are.
            IndexerSample? sample = NextIndexer?.GetIndexerSample(start, count) ?? GetCurrent(start);

            // Example with a base bin of 10: start 0 and count 2500 first get 2000 points from the
            // 1000-point level, then fifty base entries of 10 points. A tail shorter than
            // BinSizeGlobal is left out, and the returned Count tells how many points were
            // covered.
            start += sample!.Count;
            count -= sample.Count;
            var newSample = new IndexerSample();
            newSample.Init(sample);

            while (count >= BinSizeGlobal)
            {
                sample = NextIndexer?.GetIndexerSample(start, count) ?? GetCurrent(start);
                start += sample!.Count;
                count -= sample.Count;
                newSample.Update(sample);
            }
            return newSample;
        }

        IndexerSample? GetCurrent(int start)
        {
            // An aligned start maps straight to an entry, so start 2000 with BinSizeGlobal 10
            // reads entry 200.
            int index = start / BinSizeGlobal;
            return _samples![index];
        }
    }
}
