/*
 * Holds a fixed array of BufferedValue<T> items, each built from the same default value, so a
 * whole set can be synchronized or checked for pending changes in one call.
 */
namespace ValreNor
{
    public class BufferedItems<T>
    {
        private BufferedValue<T>[] _Items;

        public BufferedItems(int size, T defValue)
        {
            _Items = new BufferedValue<T>[size];
            for (int i = 0; i < _Items.Length; i++)
                _Items[i] = new BufferedValue<T>(defValue);
        }

        public BufferedValue<T> this[int i] => _Items[i];

        public int Length => _Items.Length;

        public bool SynchronizeAll()
        {
            bool anyChanged = false;
            for (int i = 0; i < _Items.Length; i++)
                anyChanged |= _Items[i].Synchronize();
            return anyChanged;
        }

        public bool AnyChanged
        {
            get
            {
                bool anyChanged = false;
                for (int i = 0; i < _Items.Length; i++)
                    anyChanged |= _Items[i].Changed;
                return anyChanged;
            }
        }
    }
}
