/*
 * MF_CachedSignalWrapper wraps an IDataSource as an ICoreMathFunction, so a stored signal can feed
 * a CoreMathUnit. Samples are read by index through an ArrayCache set up with 128 and 8, whose
 * count and data callbacks point back to this wrapper. All samples count as available from the
 * start: indexes run from 0 to PointsCount minus 1, and NextSamples never adds more. Replacing the
 * signal with a different instance, or calling Reset, clears the cache.
 */
namespace MeterFramework.Core
{
    using Altalia.Signals;
    using ValreNor;

    public class MF_CachedSignalWrapper : ICoreMathFunction
    {
        const int DefaultCacheSize = 128;
        const int DefaultPageCount = 8;
        readonly ArrayCache<DataSample> _Cache;
        IDataSource _Signal;

        // --------------------------------
        public MF_CachedSignalWrapper(IDataSource fileSignal)
        {
            _Signal = fileSignal;
            _Cache = new ArrayCache<DataSample>(DefaultCacheSize, DefaultPageCount)
            {
                CountGetter = GetPointsCount,
                DataGetter = GetData
            };
            // The cache is cleared at construction, so no cached data is left over when the
            // wrapper starts.
            Reset();
        }

        // -------------------------------
        public bool GetData(long start, int count, ref DataSample[] buffer)
        {
            // With no signal, or a signal with no points, the read reports failure and the data
            // source is not called.
            if (!HasData)
                return false;
            return _Signal.GetTableData(start, count, ref buffer);
        }

        // -------------------------------
        public IDataSource Signal
        {
            get { return _Signal; }
            set
            {
                // Setting the same instance again keeps the cache; any other value, null included,
                // clears it.
                if (ReferenceEquals(_Signal, value))
                    return;

                _Signal = value; 
                Reset();
            }
        }

        // -----------------------
        private long GetPointsCount()
        {
            return PointsCount;
        }

        // -------------------------------
        public long PointsCount
        {
            get
            {
                // A null signal counts as zero points, so HasData is false and IsEmpty is true.
                return (_Signal != null) ? _Signal.PointsCnt : 0;
            }
        }

        // -------------------------------
        public void Reset()
        {
            _Cache.Clear();
        }

        // ------------------------------
        public bool HasData
        {
            get { return PointsCount > 0; }
        }

        // ------------------------------
        public bool IsEmpty
        {
            get { return !HasData; }
        }

        // ------------------------------
        public long FirstIndex
        {
            get { return 0; }
        }

        // ------------------------------
        public long NextLastIndex
        {
            get { return PointsCount; }
        }

        // ------------------------------
        public DataSample GetSample(long index)
        {
            // Reads through the cache, which calls GetData for any index it does not hold.
            return _Cache[index];
        }

        // ------------------------------
        public int NextSamples(int count)
        {
            // Always 0, so MF_Helper.FillData stops at NextLastIndex instead of waiting for more
            // samples.
            return 0;
        }

        // ------------------------------
        public bool FastSearchByTime
        {
            get { return true; }
        }

        // ------------------------------
        public long FindSampleIndexByTime(double time)
        {
            // Time lookup goes straight to the signal and bypasses the cache.
            return _Signal.FindPointByX(time);
        }
    }
}
