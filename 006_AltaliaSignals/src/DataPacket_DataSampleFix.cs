/*
 * Holds a batch of fixed-step samples and reduces any index window of it to the minimum, maximum,
 * count and sum of its non-gap values. The list holds only values. Each time is computed as
 * StartTime + dT * (local index + indexOfFirstPointInPacket), so the packet must carry the
 * absolute index of its first point.
 */
using System.Collections.Generic;

namespace Altalia.Signals
{
    class DataPacket_DataSampleFix : DataPacketFixedFreq
    {
        public List<DataSampleFix> _data;

        /// <summary>
        /// The list is kept by reference, not copied, so a caller that changes it afterwards
        /// changes the packet. The base receives its count as the number of points.
        /// </summary>
        public DataPacket_DataSampleFix(double startTime, double dT, long indexOfFirstPointInPacket, List<DataSampleFix> data)
            : base(data.Count, startTime, dT, indexOfFirstPointInPacket)
        {
            _data = data;
        }

        public override DataRangeFixProb GetRange(int fromIndex, int pointsToCollectCnt)
        {
            // The window is clipped to the last item. A window starting past the end gives
            // fromIndex > toIndex and a NaN range.
            int toIndex = fromIndex + pointsToCollectCnt - 1;
            if (toIndex >= _data.Count)
                toIndex = _data.Count - 1;
            if (fromIndex > toIndex)
                return DataRangeFixProb.CreateNaN();

            DataRangeFixProb to = DataRangeFixProb.CreateNaN();

            // Leading gaps are skipped so the first valid value can seed both min and max.
            for (; fromIndex <= toIndex; fromIndex++)
            {
                if (!_data[fromIndex].IsDiscontinuity)
                    break;
            }

            if (fromIndex > toIndex)
            {
                // Every value in the window is a gap. Here fromIndex equals toIndex + 1, so the
                // time is that of the point just past the window. For example, fromIndex 2 and
                // count 3 stamp the time of index 5.
                to.MinSample.Time = to.MaxSample.Time = StartTime + dT * (fromIndex + indexOfFirstPointInPacket);
                to.MaxSample.Value = float.NaN;
                to.MinSample.Value = float.NaN;
                return to;
            }

            int minSampleIndex = fromIndex;
            int maxSampleIndex = fromIndex;
            to.MinSample.Value = _data[fromIndex].Value;
            to.MaxSample.Value = _data[fromIndex].Value;
            to.Cnt = 1;
            to.Summ = _data[fromIndex].Value;
            for (int i = fromIndex + 1; i <= toIndex; i++)
            {
                if (_data[i].IsDiscontinuity)
                    continue;

                // The else-if is enough because the seed already set both extremes: a value below
                // the minimum can't also exceed the maximum.
                if (to.MinSample.Value > _data[i].Value)
                {
                    to.MinSample.Value = _data[i].Value;
                    minSampleIndex = i;
                }
                else if (to.MaxSample.Value < _data[i].Value)
                {
                    to.MaxSample.Value = _data[i].Value;
                    maxSampleIndex = i;
                }

                to.Cnt++;
                to.Summ += _data[i].Value;
            }

            // For example, StartTime 10, dT 0.5, indexOfFirstPointInPacket 100 and minSampleIndex
            // 3 give 10 + 0.5 * 103 = 61.5.
            to.MinSample.Time = StartTime + dT * (minSampleIndex + indexOfFirstPointInPacket);
            to.MaxSample.Time = StartTime + dT * (maxSampleIndex + indexOfFirstPointInPacket);
            return to;
        }
    }
}
