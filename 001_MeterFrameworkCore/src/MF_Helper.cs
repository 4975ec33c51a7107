/*
 * FillData copies up to count samples from an ICoreMathFunction, starting at index start, into a
 * buffer that is cleared first. When it runs past NextLastIndex it asks the function for more
 * samples. It returns true only when the whole chunk was filled.
 */
using System.Collections.Generic;

namespace MeterFramework.Core
{
    using Altalia.Signals;
    public static class MF_Helper
    {
        public static bool FillData(this ICoreMathFunction math, List<DataSample> buffer, long start, int count)
        {
            buffer.Clear();
            // A start index below FirstIndex returns false with an empty buffer.
            if (start < math.FirstIndex)
                return false;

            var lastIndex = math.NextLastIndex;
            for (int i = 0; i < count; i++)
            {
                var curIndex = start+i;
                while (curIndex >= lastIndex)
                {
                    // Asks for only the samples still needed in this chunk. If none come, it
                    // returns false, and the samples gathered so far stay in the buffer.
                    int newCount = math.NextSamples(count-i);
                    if (newCount < 1)
                        return false;
                    lastIndex = math.NextLastIndex;
                }
                buffer.Add(math.GetSample(curIndex));
            }
            return true;
        }

    }
}
