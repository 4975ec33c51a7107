using System.Windows.Forms;
namespace Altalia.GraphComponent.Signals
{
    /// <summary>
    /// Класс для работы со стандартным массивом данных
    /// </summary>
    public class ByteArray1DWrapper : BaseArrayWrapper
    {
        byte[] _array;
        public override int Length => _array?.Length ?? 0;
        public override float GetY(int idx) => _array[idx];

        /// <summary>
        /// Установка набора данных
        /// </summary>
        /// <param name="array">Список значений функции</param>
        public byte[] Array
        {
            // Same locking and refresh rules as the float wrapper; byte values are read out as
            // float.
            get { lock (SyncObj) { return _array; } }
            set
            {
                lock (SyncObj) { _array = value; }
                // Only marks the range as stale; the scan runs on the next GetDataRange.
                if (RefreshDataRangeStrategy == EnumRefreshDataRangeStrategy.OnSetData) RefreshDataRange();
                DataChanged();
            }
        }
    }
}
