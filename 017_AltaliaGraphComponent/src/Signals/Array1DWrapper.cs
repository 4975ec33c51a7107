using Altalia.Common;
using System;
using System.Windows.Forms;
namespace Altalia.GraphComponent.Signals
{
    /// <summary>
    /// Класс для работы со стандартным массивом данных
    /// </summary>
    public class Array1DWrapper : BaseArrayWrapper
    {
        float[] _array;
        public override int Length => _array?.Length ?? 0;
        public override float GetY(int idx) => _array[idx];

        /// <summary>
        /// Установка набора данных
        /// </summary>
        /// <param name="array">Список значений функции</param>
        public float[] Array
        {
            // Reads and writes go through SyncObj so a swap does not happen while a range scan or
            // table read is running.
            get { lock (SyncObj) { return _array; } }
            set
            {
                lock (SyncObj) { _array = value; }
                // Only marks the range as stale; the actual scan runs on the next GetDataRange.
                if (RefreshDataRangeStrategy == EnumRefreshDataRangeStrategy.OnSetData) RefreshDataRange();
                DataChanged();
            }
        }
    }
}
