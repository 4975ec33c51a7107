/*
 * Provides fixed-capacity ring storage indexed from the oldest element, plus a page cache over a
 * delegate-backed data source. CyclicBuffer keeps the array, the count, the head's physical slot
 * (HeadCyclic) and a running linear position of the head (HeadLinear). HeadLinear grows as items
 * leave the front, so linear positions stay stable across wraparound. QueueCache adds enqueue and
 * dequeue on that state and overwrites the oldest item once the buffer is full. ArrayCache splits
 * an index space into fixed-size pages, fetches each page through DataGetter on first use and
 * keeps a bounded list of loaded pages.
 */
using System;
using System.Collections.Generic;

namespace ValreNor
{
    /// <summary>
    /// Циклический буфер
    /// </summary>
    public class CyclicBuffer<T> : IEnumerable<T>
    {
        #region Constructors
        /// <summary>
        /// Конструктор с указанием размера буфера
        /// </summary>
        /// <param name="size"></param>
        public CyclicBuffer(int size)
        {
            // Clear sets all counters to zero, so a new buffer starts empty with linear numbering
            // at 0.
            CheckSize(size);
            _Buffer = new T[size];
            Clear();
        }
        /// <summary>
        /// Конструктор со стандартными параметрами
        /// </summary>
        public CyclicBuffer()
            : this(128)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Текущий размер буфера
        /// </summary>
        public int Size
        {
            get { return _Buffer.Length; }
            set
            {
                if (value == Size)
                    return;

                // Keeps the newest min(value, Count) items at the start of the new array and moves
                // HeadLinear so NextTailLinear is unchanged. Example: Size 4 holding linear
                // 10..13, resized to 2, puts linear 12 and 13 in slots 0 and 1, and HeadLinear
                // becomes 14 - 2 = 12.
                CheckSize(value);
                T[] buf = new T[value];
                int cnt = System.Math.Min(value, Count);
                for (int i = 0; i < cnt; i++)
                    buf[cnt - i - 1] = this[Count - i - 1];
                // NextTailLinear must be read before Count changes, because it is computed from
                // Count.
                long nextTailLinear = NextTailLinear;
                Count = cnt;
                _Buffer = buf;
                HeadCyclic = 0;
                HeadLinear = nextTailLinear - Count;
            }
        }
        private void CheckSize(int size)
        {
            // Sizes below 2 are rejected; 2 itself passes.
            if (size < 2)
                throw new ArgumentOutOfRangeException("size", "Size must be > 2. Instead simple use variable");
        }

        /// <summary>
        /// Linear position of the head; removals and overwrites at the front move it forward, and
        /// only Clear resets it to 0.
        /// </summary>
        public Int64 HeadLinear { get; protected set; }
        public Int64 NextTailLinear { get { return HeadLinear + Count; } }
        public Int32 HeadCyclic { get; protected set; }

        /// <summary>
        /// Head and Tail go through the indexer, so both throw on an empty buffer.
        /// </summary>
        public T Head { get { return this[0]; } }
        public T Tail { get { return this[Count - 1]; } }

        /// <summary>
        /// Сколько элементов записано в буфере (от 0 до Size)
        /// </summary>
        public Int32 Count { get; protected set; }
        public bool IsFull { get { return Count == Size; } }
        public bool IsEmpty { get { return Count == 0; } }
        #endregion

        #region Iterators
        public void Clear()
        {
            Count = 0;
            HeadLinear = 0;
            HeadCyclic = 0;
        }

        public T this[int index]
        {
            get
            {
                if (index >= Count || index < 0)
                    throw new ArgumentOutOfRangeException("index");
                // Logical index 0 is the head; offsetting from HeadCyclic and wrapping once maps
                // the index to its physical slot.
                return _Buffer[FixCyclicIndex(HeadCyclic + index)];
            }
            set
            {
                if (index >= Count || index < 0)
                    throw new ArgumentOutOfRangeException("index");
                _Buffer[FixCyclicIndex(HeadCyclic + index)] = value;
            }
        }
        /// <summary>
        /// Wraps by a single Size, which is enough for inputs in [-Size, 2*Size); callers add a
        /// head slot and an offset that are each below Size.
        /// </summary>
        protected int FixCyclicIndex(int index)
        {
            if (index >= Size)
                return index - Size;
            if (index < 0)
                return index + Size;
            return index;
        }

        /// <summary>
        /// Expects an index in [HeadLinear, NextTailLinear) and does no range check. Example: Size
        /// 4, HeadLinear 100, HeadCyclic 3 and index 102 give 3 + 2 = 5, which wraps to slot 1.
        /// </summary>
        public T GetByLinear(Int64 index)
        {
            return _Buffer[FixCyclicIndex(HeadCyclic + (int)(index - HeadLinear))];
        }
        public void SetByLinear(Int64 index, T value)
        {
            _Buffer[FixCyclicIndex(HeadCyclic + (int)(index - HeadLinear))] = value;
        }

        /// <summary>
        /// Addresses the physical array slot directly, with no head offset or wrap.
        /// </summary>
        public T GetByCyclic(int index)
        {
            return _Buffer[index];
        }
        public void SetByCyclic(int index, T value)
        {
            _Buffer[index] = value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Fields
        protected T[] _Buffer;
        #endregion
    }
    /// <summary>
    /// Кеш в виде очереди
    /// </summary>
    public class QueueCache<T> : CyclicBuffer<T>
    {
        #region Constructors
        /// <summary>
        /// Конструктор с указанием размера кеша
        /// </summary>
        /// <param name="maxSize"></param>
        public QueueCache(int maxSize)
            : base(maxSize)
        {
        }
        /// <summary>
        /// Конструктор со стандартными параметрами
        /// </summary>
        public QueueCache()
            : this(128)
        {
        }
        #endregion

        #region Enqueling
        /// <summary>
        /// When the buffer is full, the new item overwrites the oldest slot and the head moves one
        /// step, so Count stays at Size; for example, Size 3 full with the head at slot 1 writes
        /// slot 1 and moves the head to slot 2.
        /// </summary>
        public void Enqueue(T item)
        {
            if (Count < Size)
            {
                _Buffer[FixCyclicIndex(HeadCyclic + Count)] = item;
                Count++;
            }
            else
            {
                _Buffer[HeadCyclic] = item;
                HeadCyclic = FixCyclicIndex(HeadCyclic + 1);
                HeadLinear++;
            }
        }
        public void Enqueue(T item, int count)
        {
            // A run at least as long as the buffer replaces everything, so the buffer is filled
            // directly and HeadLinear is set as if each item had been enqueued. Example: Size 4,
            // NextTailLinear 10 and count 6 give last = 16 and HeadLinear = 12.
            if (count >= Size)
            {
                Int64 last = NextTailLinear + count;
                Count = Size;
                HeadCyclic = 0;
                HeadLinear = last - Count;
                for (int i = 0; i < Count; i++)
                    SetByCyclic(i, item);
                return;
            }

            for (int i = 0; i < count; i++)
                Enqueue(item);
        }
        public void Enqueue(T[] items)
        {
            // Only the last Size items are kept, copied to slot 0 onward. Example: Size 4, five
            // items and NextTailLinear 0 put items 1..4 in slots 0..3, and HeadLinear becomes 1.
            if (items.Length >= Size)
            {
                var last = NextTailLinear + items.Length;
                Count = Size;
                HeadCyclic = 0;
                HeadLinear = last - Count;
                Array.Copy(items, items.Length - Count, _Buffer, HeadCyclic, Count);
                return;
            }

            for (int i = 0; i < items.Length; i++)
                Enqueue(items[i]);
        }
        #endregion

        #region Dequeling
        public void Dequeue()
        {
            Dequeue(1);
        }
        /// <summary>
        /// HeadLinear moves past every item, so linear numbering carries on after the buffer
        /// empties.
        /// </summary>
        public void DequeueAll()
        {
            HeadLinear += Count;
            Count = 0;
            HeadCyclic = 0;
        }
        public void Dequeue(Int32 delCount)
        {
            if (delCount > Count)
                throw new ArgumentOutOfRangeException("delCount", "Cannot delete more than in the Buffer");
            // Nothing is erased; moving the head past delCount items drops them.
            Count -= delCount;
            HeadLinear += delCount;
            HeadCyclic = FixCyclicIndex(HeadCyclic + delCount);
        }
        #endregion
    }

    /// <summary>
    /// Кеш в виде массива. Если данные, записанные в кеш, закончатся, то будут запрошены новые из источника.
    /// Работает с бесконечными потоками.
    /// </summary>
    public class ArrayCache<T>
    {
        /// <summary>
        /// The getter receives a preallocated array by ref and may replace it with a shorter one,
        /// whose length then counts as the loaded amount; returning false means no data.
        /// </summary>
        public delegate bool DelegateDataGetter( Int64 start, int count, ref T[] buffer );
        public delegate Int64 DelegateCountGetter();

        /// <summary>
        /// Метод получения исходных данных по запросу.
        /// </summary>
        public DelegateDataGetter DataGetter;
        public DelegateCountGetter CountGetter;

        #region Конструкторы
        public ArrayCache(int pageSize, int pageCount)
        {
            _pageSize = pageSize;
            _pageCount = pageCount;
            _pages = new List<CachedPage>(pageCount);
        }
        public ArrayCache()
            : this(128, 8)
        {
        }
        #endregion

        #region Вспомогательные методы
        Int64 GetCount()
        {
            if (CountGetter == null)
                return 0;
            return CountGetter();
        }
        /// <summary>
        /// Without a getter every load reports failure, so the indexer throws for any index.
        /// </summary>
        Boolean GetData(Int64 start, int count, ref T[] buffer)
        {
            if (DataGetter == null)
                return false;
            return DataGetter(start, count, ref buffer);
        }
        /// <summary>
        /// end is inclusive: 10 to 19 requests 10 items.
        /// </summary>
        Boolean GetData(Int64 start, Int64 end, ref T[] buffer)
        {
            return GetData(start, (int)(end - start + 1), ref buffer);
        }

        CachedPage Cache(Int64 pageIndex)
        {
            CachedPage res = null;

            // Searches backwards from the most recently loaded page.
            for (int i = _pages.Count - 1; i >= 0; i--)
                if (_pages[i].Index == pageIndex)
                {
                    res = _pages[i];
                    break;
                }

            if (res == null)
            {
                res = LoadPage(pageIndex);
                if (res != null)
                    _pages.Add(res);
            }

            // When the list grows past twice pageCount, the oldest pageCount entries in load order
            // are dropped; with the defaults 128 and 8, reaching 17 pages trims the list back to
            // 9.
            if (_pages.Count > _pageCount * 2)
                _pages.RemoveRange(0, _pageCount);

            return res;
        }
        CachedPage LoadPage(Int64 pageIndex)
        {
            // A failed load or an empty buffer yields null, which the indexer turns into
            // ArgumentOutOfRangeException.
            Int64 loadPos = pageIndex * _pageSize;
            CachedPage page = new CachedPage(_pageSize, pageIndex);
            if (!GetData(loadPos, _pageSize, ref page.Buffer))
                return null;
            if (page.Buffer.Length < 1)
                return null;
            return page;
        }
        void UpdatePage(CachedPage page, int elemIndex)
        {
            //если кеширован последний элемент, то попробовать загрузить предыдущие (может они уже не последние)
            var cachedSize = page.Buffer.Length;
            // The rest of the page is requested, from position cachedSize onward, only when
            // elemIndex falls beyond the cached length. For example, pageSize 128 with 50 cached
            // and elemIndex 60 asks for 78 items from page start + 50. If the page stays short,
            // the array access in the indexer throws.
            if (elemIndex < cachedSize)
                return;

            Int64 loadPos = page.Index * _pageSize;
            var buf = new T[_pageSize - cachedSize];
            if (!GetData(loadPos + cachedSize, buf.Length, ref buf))
                return;
            if (buf.Length == 0)
                return;

            Array.Resize(ref page.Buffer, cachedSize + buf.Length);
            buf.CopyTo(page.Buffer, cachedSize);
        }
        #endregion

        #region Using
        public T this[Int64 index]
        {
            get
            {
                Int64 pageIndex = index / _pageSize;
                CachedPage page = Cache(pageIndex);
                if (page == null)
                    throw new ArgumentOutOfRangeException("index", "index out of range");

                int elemIndex = (int)(index % _pageSize);
                UpdatePage(page, elemIndex);

                return page.Buffer[elemIndex];
            }
        }

        public Int64 Count
        {
            get { return GetCount(); }
        }

        public void Clear()
        {
            _pages.Clear();
        }
        #endregion

        #region Страница
        private class CachedPage
        {
            /// <summary>
            /// A field rather than a property, so it can be passed by ref to the data getter.
            /// </summary>
            public T[] Buffer;
            public Int64 Index { get; private set; }

            public CachedPage(int pageSize, Int64 index)
            {
                Buffer = new T[pageSize];
                Index = index;
            }
        }
        #endregion

        #region Поля
        int _pageSize;
        int _pageCount;
        List<CachedPage> _pages;
        #endregion
    }
}
