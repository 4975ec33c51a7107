/*
 * Keeps graph wrappers in a list ordered by GraphWrapper's comparer and tracks one active graph,
 * which has to be visible when it is set. Each member also carries its owner, its position, and
 * its position among the visible members. Adds go through _Add, which inserts the item in sorted
 * order, and then through UpdateIndexes, which renumbers every member. Removals first pick a
 * replacement active item with _FindNextActiveItem and then detach the item with _RemoveAt, which
 * can also dispose it. Changes run under lock(this), and most of the ItemAdded, ItemRemoved and
 * ActiveItemChanged events are raised after the lock is released; _disableEvents silences inner
 * calls so that bulk operations can raise one combined set of events themselves.
 */
using System;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Graph
{
    /// <summary>
    /// Collection of GraphWrapper objects.
    /// </summary>
    public class GraphCollection : ICollection<GraphWrapper>, IDisposable
    {
        /// <summary>
        /// Kept in the order GraphWrapper's comparer gives, which both _Add and FindGraph rely on
        /// through BinarySearch. After UpdateIndexes, each member's Index equals its position here.
        /// </summary>
        private readonly List<GraphWrapper> _items = new List<GraphWrapper>();
        /// <summary>
        /// Null when nothing is active. The setter only accepts a visible member, but a member can
        /// become hidden later; UpdateActiveItem then picks another one.
        /// </summary>
        private GraphWrapper _activeItem;
        /// <summary>
        /// While true, Add, AddRange, ActiveItem, UpdateActiveItem and RemoveAt skip their events,
        /// so an outer operation such as the Items setter or Remove can raise its own events
        /// instead.
        /// </summary>
        private bool _disableEvents = false;
        /// <summary>
        /// Once Dispose sets this, most members throw ObjectDisposedException, while Clear and
        /// Contains return quietly instead.
        /// </summary>
        private bool _disposed = false;


        #region Public properties

        /// <summary>
        /// Index accessor returns item by its index in the collection.
        /// </summary>
        public GraphWrapper this[int index] => _items[index];


        /// <summary>
        /// List of all objects.
        /// </summary>
        public List<GraphWrapper> Items
        {
            get
            {
                lock (this)
                {
                    if (_disposed)
                        throw new ObjectDisposedException("GraphCollection");
                    // Returns a copy, so callers can enumerate it while the collection changes;
                    // editing the copy does not change the collection.
                    return new List<GraphWrapper>(_items);
                }
            }
            // Replacing the list keeps wrappers found in both lists, disposes the ones only in the
            // old list and inserts the rest in sorted order. Example: for old {A, B} and new {B,
            // C}, A is removed and disposed, C is added, and B is detached and re-added without
            // being disposed.
            set
            {
                List<GraphWrapper> added;
                List<GraphWrapper> removed;
                GraphWrapper oldActive;
                GraphWrapper newActive;
                lock (this)
                {
                    if (_disposed)
                        throw new ObjectDisposedException("GraphCollection");
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // An empty list is handled by Clear, which raises its own events while this
                    // lock is still held; nothing after this point runs.
                    if (value.Count == 0)
                    {
                        Clear();
                        return;
                    }

                    // Must be worked out before the old items are detached, because afterwards
                    // _items no longer shows which ones were already present.
                    added = new List<GraphWrapper>(value.Count);
                    foreach (GraphWrapper gw in value)
                        if (!_items.Contains(gw))
                            added.Add(gw);

                    oldActive = _activeItem;
                    removed = new List<GraphWrapper>(_items.Count);
                    {
                        int i = _items.Count;
                        while (i-- > 0)
                        {
                            bool contained = value.Contains(_items[i]);
                            if (!contained)
                                removed.Add(_items[i]);

                            // Every current item is detached, because _Add rejects any item that
                            // still has an owner; only items missing from the new list are
                            // disposed. Walking backwards keeps the lower indices valid while
                            // items are removed.
                            _RemoveAt(i, !contained);
                        }
                    }
                    // The active item survives only if it is in the new list. Otherwise the first
                    // visible item that Add re-inserts becomes active.
                    if (_activeItem != null && !value.Contains(_activeItem))
                        _activeItem = null;

                    // Events from each Add are silenced, and combined events are raised further
                    // down. The finally restores the flag even if Add throws, for example on a
                    // null entry or on an entry listed twice, which already has an owner the
                    // second time.
                    try
                    {
                        _disableEvents = true;
                        foreach (GraphWrapper gw in value)
                            Add(gw);
                    }
                    finally
                    {
                        _disableEvents = false;
                    }
                    UpdateIndexes();
                    newActive = _activeItem;
                }

                // Raised outside the lock in this order: removed, then added, then the active
                // change, which fires only if the active item really differs.
                if (ItemRemoved != null)
                    foreach (var item in removed)
                        ItemRemoved.Invoke(this, new GraphChangedEventArgs(item));
                if (ItemAdded != null)
                    foreach (var item in added)
                        ItemAdded.Invoke(this, new GraphChangedEventArgs(item));
                if (ActiveItemChanged != null && oldActive != newActive)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(oldActive, newActive));
            }
        }


        /// <summary>
        /// List of visible objects.
        /// </summary>
        public List<GraphWrapper> VisibleItems
        {
            get
            {
                lock (this)
                {
                    if (_disposed)
                        throw new ObjectDisposedException("GraphCollection");

                    // Besides building the list, this getter rewrites every member's IndexVisible,
                    // numbering visible members 0, 1, 2 and so on and setting hidden ones to -1.
                    // Example: visibility [true, false, true] gives IndexVisible 0, -1, 1.
                    List<GraphWrapper> res = new List<GraphWrapper>(_items.Count);
                    int i = -1;
                    foreach (GraphWrapper gw in _items)
                    {
                        bool visible = gw.Visible;
                        gw.IndexVisible = visible ? ++i : -1;
                        if (visible)
                            res.Add(gw);
                    }
                    return res;
                }
            }
        }


        /// <summary>
        /// Number of visible items.
        /// </summary>
        public int CountVisible
        {
            get
            {
                lock (this)
                {
                    if (_disposed)
                        throw new ObjectDisposedException("GraphCollection");
                    int res = 0;
                    foreach (GraphWrapper gw in _items)
                        if (gw.Visible)
                            ++res;

                    return res;
                }
            }
        }


        /// <summary>
        /// Finds item by its SortKey string. Collection must be sorted already.
        /// </summary>
        /// <param name="sortKey">Name of objects collection to find.</param>
        /// <returns>Found object or null if no such item.</returns>
        public GraphWrapper FindGraph(string sortKey)
        {
            // The probe wrapper carries only the sort key; the result is whichever member
            // GraphWrapper's comparer ranks equal to it. When several keys are equal, BinarySearch
            // may return any one of them. This method takes no lock.
            GraphWrapper search = new GraphWrapper(new SimpleGraph(null, null, null, sortKey));
            int i = _items.BinarySearch(search);
            if (i >= 0)
                return _items[i];

            return null;
        }


        /// <summary>
        /// Finds all items found by given finding predicate.
        /// </summary>
        /// <param name="match">Predicate to filter just wanted objects.</param>
        public List<GraphWrapper> FindAll(Predicate<GraphWrapper> match)
        {
            // The predicate runs while the lock is held.
            lock (this)
            {
                return _items.FindAll(match);
            }
        }


        /// <summary>
        /// Active (selected) item.
        /// </summary>
        public GraphWrapper ActiveItem
        {
            get
            {
                return _activeItem;
            }
            set
            {
                GraphWrapper old;
                GraphWrapper current;
                lock (this)
                {
                    if (value == _activeItem)
                        return;

                    if (value != null)
                    {
                        // Membership is checked through Owner, which UpdateIndexes sets, instead
                        // of by searching the list.
                        if (value.Owner != this)
                            throw new ArgumentException("Collection doesn't contain specified item.", "value");
                        if (!value.Visible)
                            throw new ArgumentException("Active item must be visible.", "value");

                        // A stale Index outside the list turns the request into clearing the
                        // active item instead of raising an error.
                        if (value.Index < 0 || value.Index >= _items.Count)
                            value = null;
                    }

                    old = _activeItem;
                    _activeItem = value;
                    current = _activeItem;
                }
                // Raised only after the lock is released, and only for a real change.
                if (!_disableEvents && ActiveItemChanged != null && old != current)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(old, current));
            }
        }


        /// <summary>
        /// Collect current items sorted by draw/raise order.
        /// </summary>
        internal List<GraphWrapper> GetByDrawOrder()
        {
            lock (this)
            {
                // VisibleItems also refreshes every member's IndexVisible. It takes the same lock
                // again, which is allowed because Monitor locks are reentrant.
                List<GraphWrapper> res = VisibleItems;
                // Moving the active item to the end makes it come last in the returned draw order.
                if (_activeItem != null && res.Contains(_activeItem))
                {
                    res.Remove(_activeItem);
                    res.Add(_activeItem);
                }
                return res;
            }
        }
        #endregion /// Public properties


        /// <summary>
        /// Dispose or remove item from the list without dispose.
        /// </summary>
        /// <param name="index">Index of element.</param>
        /// <param name="dispose">Indicates whether we have to dispose item or not.</param>
        private void _RemoveAt(int index, bool dispose)
        {
            // Only detaches the item. The caller must renumber with UpdateIndexes and must deal
            // with _activeItem, because neither happens here.
            GraphWrapper item = _items[index];
            _items.RemoveAt(index);
            item.ImageModified -= _OnGraphImageModified;
            // Clearing Owner lets the item pass _Add's owner check again later, in this collection
            // or in another one.
            item.Owner = null;
            item.Index = -1;
            item.IndexVisible = -1;
            if (dispose)
                item.Dispose();
        }


        /// <summary>
        /// Keeps the active item while it is still visible. Otherwise it picks a replacement with
        /// _FindNextActiveItem, which returns null when no member is visible.
        /// </summary>
        public void UpdateActiveItem()
        {
            GraphWrapper old, current;
            lock (this)
            {
                if (_disposed)
                    throw new ObjectDisposedException("GraphCollection");

                if (_activeItem != null && _activeItem.Visible)
                    return;

                old = _activeItem;
                _activeItem = _FindNextActiveItem();
                current = _activeItem;
            }
            if (!_disableEvents && ActiveItemChanged != null && old != current)
                ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(old, current));
        }


        /// <summary>
        /// Find next item from collection.
        /// </summary>
        private GraphWrapper _FindNextActiveItem()
        {
            // Search order: first another visible graph on the active item's visible axis, then
            // the next visible member after the active one, then wrapping around from the start.
            // The active item itself is never returned by the two index loops.
            int minIndex = -1;
            if (_activeItem != null)
            {
                minIndex = _activeItem.Index;
                if (_activeItem.Axis != null && _activeItem.Axis.Visible)
                {
                    foreach (var item in _activeItem.Axis.Graphs)
                    {
                        if (item.Visible && item != _activeItem)
                            return item;
                    }
                }
            }

            // Example: with five members, the active one at 2, member 3 hidden and member 4
            // visible, this loop returns member 4. If member 4 were hidden too, the loop below
            // would check members 0 and 1. With no active item, minIndex is -1, so this loop scans
            // everything and the second loop does nothing.
            for (int i = minIndex + 1; i < _items.Count; i++)
            {
                if (_items[i].Visible)
                    return _items[i];
            }
            for (int i = 0; i < minIndex; i++)
            {
                if (_items[i].Visible)
                    return _items[i];
            }
            return null;
        }


        /// <summary>
        /// Update all indexes along with IndexVisible value.
        /// </summary>
        private void UpdateIndexes()
        {
            int index = -1;
            int indexVisible = -1;
            foreach (GraphWrapper gw in _items)
            {
                // This is where new items get their Owner, since _Add leaves it null. Until this
                // runs, a new item fails ActiveItem's membership check.
                if (gw.Owner == null)
                    gw.Owner = this;
                gw.Index = ++index;
                gw.IndexVisible = gw.Visible ? ++indexVisible : -1;
            }
        }
        #region Events

        /// <summary>
        /// Event with GraphWrapper argument.
        /// </summary>
        public event EventHandler<GraphChangedEventArgs> ItemAdded = null;
        /// <summary>
        /// Event with GraphWrapper argument.
        /// </summary>
        public event EventHandler<GraphChangedEventArgs> ItemRemoved = null;

        /// <summary>
        /// Event with GraphWrapper argument.
        /// </summary>
        public event EventHandler<ActiveGraphChangedEventArgs> ActiveItemChanged = null;

        /// <summary>
        /// Event with GraphWrapper argument. Occurs when plotter changes Image or ImageSize.
        /// </summary>
        public event GraphWrapper.ImageModifiedDelegate GraphImageModified = null;
        /// <summary>
        /// Passes each member's ImageModified on to GraphImageModified subscribers. _Add subscribes
        /// each member and _RemoveAt unsubscribes it.
        /// </summary>
        private void _OnGraphImageModified(GraphWrapper gw, System.Drawing.Size oldSize, System.Drawing.Size newSize)
        {
            if (GraphImageModified != null)
                GraphImageModified.Invoke(gw, oldSize, newSize);
        }
        #endregion /// Events


        #region ICollection<GraphWrapper> members

        public int Count
        {
            get
            {
                lock (this)
                {
                    return _items.Count;
                }
            }
        }
        public bool IsReadOnly => false;

        /// <summary>
        /// Inserts all items under one lock and renumbers once. The first visible item becomes
        /// active if there was no active item. items is enumerated twice, once to insert and once
        /// for ItemAdded, so both passes report the same items only if the sequence yields the same
        /// items each time.
        /// </summary>
        public void AddRange(IEnumerable<GraphWrapper> items)
        {
            if (items == null)
                throw new ArgumentNullException("item");

            bool active = false;

            lock (this)
            {
                foreach (var item in items)
                {
                    _Add(item);
                    if (_activeItem == null && item.Visible)
                    {
                        active = true;
                        _activeItem = item;
                    }
                }
                UpdateIndexes();
            }

            // Events are raised outside the lock, one ItemAdded per item, followed by the active
            // change from null.
            if (!_disableEvents)
            {
                if (ItemAdded != null)
                    foreach (var item in items)
                        ItemAdded.Invoke(this, new GraphChangedEventArgs(item));

                if (ActiveItemChanged != null & active)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(null, _activeItem));
            }
        }

        /// <summary>
        /// Add item to the collection but without firing event.
        /// </summary>
        /// <param name="item">Item to add.</param>
        private void _Add(GraphWrapper item)
        {
            if (_disposed)
                throw new ObjectDisposedException("GraphCollection");

            if (item == null)
                throw new ArgumentNullException("item");

            // Only items with no owner are accepted, which is why removal clears Owner.
            if (item.Owner != null)
                throw new ArgumentException(item.Owner == this ? "Item is already present in collection." : "Item belongs to another collection.", "item");


            // Example: adding b to keys [a, b, b, c], BinarySearch lands on 1 or 2, and the loop
            // walks past both b's to 3, so the new item goes after existing equal keys. For a
            // missing key, such as b added to [a, c], BinarySearch returns ~1, and ~(~1) = 1 is
            // the sorted slot.
            int i = _items.BinarySearch(item);
            if (i >= 0)
            {
                while (i < _items.Count && string.CompareOrdinal(_items[i].SortKey, item.SortKey) == 0)
                    ++i;
            }
            else
                i = ~i;

            _items.Insert(i, item);
            item.ImageModified += _OnGraphImageModified;
        }


        /// <summary>
        /// Inserts the graph in proper position of collection.
        /// </summary>
        /// <param name="item">Item to insert.</param>
        public void Add(GraphWrapper item)
        {
            bool active = false;
            lock (this)
            {
                _Add(item);
                // If no item is active, the first visible item added becomes active, reported as a
                // change from null.
                if (_activeItem == null && item.Visible)
                {
                    active = true;
                    _activeItem = item;
                }
                // Renumbers every member and sets Owner on the new one, so each Add makes a full
                // pass over the list.
                UpdateIndexes();
            }
            if (!_disableEvents)
            {
                if (ItemAdded != null)
                    ItemAdded.Invoke(this, new GraphChangedEventArgs(item));

                if (ActiveItemChanged != null & active)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(null, item));
            }
        }


        /// <summary>
        /// Clear and dispose all collection data.
        /// </summary>
        public void Clear()
        {
            List<GraphWrapper> listRemoved;
            GraphWrapper currentActive;

            lock (this)
            {
                // Clearing a disposed collection does nothing, unlike most members, which throw.
                if (_disposed)
                    return;

                currentActive = _activeItem;
                _activeItem = null;
                // The snapshot is taken before removal so ItemRemoved can report every item
                // afterwards. The Items getter takes this lock again.
                listRemoved = this.Items;

                int i = _items.Count;
                // Every item is disposed. Going backwards keeps the remaining indices valid.
                while (i-- > 0)
                    _RemoveAt(i, true);

            }
            // These events are raised even when _disableEvents is set: the active change comes
            // first, then one ItemRemoved per item.
            if (ActiveItemChanged != null && currentActive != null)
                ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(currentActive, null));

            if (ItemRemoved != null)
                foreach (var item in listRemoved)
                    ItemRemoved.Invoke(this, new GraphChangedEventArgs(item));
        }



        /// <summary>
        /// Finds if collection contains item.
        /// </summary>
        /// <param name="item">Item to find.</param>
        public bool Contains(GraphWrapper item)
        {
            lock (this)
            {
                // Returns false instead of throwing once disposed.
                if (_disposed)
                    return false;
                return _items.Contains(item);
            }
        }


        /// <summary>
        /// Copies this collection to array.
        /// </summary>
        /// <param name="array">Target array for copying.</param>
        /// <param name="index">Initial index to copy.</param>
        public void CopyTo(GraphWrapper[] array, int index)
        {
            lock (this)
            {
                if (_disposed)
                    throw new ObjectDisposedException("GraphCollection");

                _items.CopyTo(array, index);
            }
        }


        /// <summary>
        /// Removes item from collection with disposing it.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        public bool Remove(GraphWrapper item)
        {
            return Remove(item, true);
        }


        /// <summary>
        /// Removes item from collection.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <param name="dispose">Indicates whether we have to dispose item or not.</param>
        public bool Remove(GraphWrapper item, bool dispose)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            GraphWrapper old;
            GraphWrapper current;
            bool res = false;
            lock (this)
            {
                if (_disposed)
                    throw new ObjectDisposedException("GraphCollection");

                // Uses the cached Index as a fast path and falls back to a linear search when that
                // Index is stale.
                int index = item.Index;
                if (index < 0 || index >= _items.Count || _items[index] != item)
                    index = _items.IndexOf(item);

                if (index < 0)
                    return false;

                // The replacement is chosen while the item is still in the list, so
                // _FindNextActiveItem can start from its Index.
                old = _activeItem;
                if (_activeItem == item)
                    _activeItem = _FindNextActiveItem();
                current = _activeItem;

                // RemoveAt's own events are silenced. Because _activeItem has already moved on,
                // RemoveAt sees no active change, and this method raises the active change and
                // then ItemRemoved itself.
                _disableEvents = true;
                res = RemoveAt(index, dispose);
                _disableEvents = false;
            }
            if (!_disableEvents)
            {
                if (ActiveItemChanged != null && old != current)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(old, current));
                if (ItemRemoved != null)
                    ItemRemoved.Invoke(this, new GraphChangedEventArgs(item));
            }
            return res;
        }


        /// <summary>
        /// Removes item from collection.
        /// </summary>
        /// <param name="index">Index of item to remove.</param>
        /// <param name="dispose">Dispose options.</param>
        /// <returns>True if operation is completed.</returns>
        public bool RemoveAt(int index, bool dispose)
        {
            GraphWrapper old, current;
            GraphWrapper removed = null;
            lock (this)
            {
                // An index outside the list throws before anything changes.
                if (index < 0 || index >= _items.Count)
                    throw new ArgumentNullException("item");

                if (_disposed)
                    throw new ObjectDisposedException("GraphCollection");

                old = _activeItem;
                if (_activeItem == _items[index])
                    _activeItem = _FindNextActiveItem();
                current = _activeItem;

                removed = _items[index];
                _RemoveAt(index, dispose);
                // Renumbering after the removal keeps each Index equal to its position, which the
                // fast path in Remove depends on.
                UpdateIndexes();
            }
            if (!_disableEvents)
            {
                if (ActiveItemChanged != null && old != current)
                    ActiveItemChanged.Invoke(this, new ActiveGraphChangedEventArgs(old, current));
                if (ItemRemoved != null)
                    ItemRemoved.Invoke(this, new GraphChangedEventArgs(removed));
            }
            // Returns true on every path that does not throw.
            return true;
        }


        /// <summary>
        /// Returns enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (_disposed)
                throw new ObjectDisposedException("GraphCollection");

            // Enumerates the live list without the lock; changing the collection during
            // enumeration makes List's enumerator throw InvalidOperationException.
            return _items.GetEnumerator();
        }


        /// <summary>
        /// Returns enumerator.
        /// </summary>
        IEnumerator<GraphWrapper> IEnumerable<GraphWrapper>.GetEnumerator()
        {
            if (_disposed)
                throw new ObjectDisposedException("GraphCollection");

            return _items.GetEnumerator();
        }
        #endregion


        #region IDisposable implementation
        /// <summary>
        /// Releases all resources used by an instance of GraphCollection.
        /// </summary>
        public void Dispose()
        {
            // The first check skips the lock when already disposed. The second check repeats it
            // under the lock so that only one caller runs Clear, which disposes every member and
            // raises its events before the flag is set.
            if (_disposed)
                return;

            lock (this)
            {
                if (_disposed)
                    return;

                Clear();
                _disposed = true;
            }
        }


        /// <summary>
        /// Indicates whether the collection is disposed or not.
        /// </summary>
        public bool IsDisposed => _disposed;
        #endregion /// IDisposable implementation
    }


    /// <summary>
    /// Argument for the ActiveItemChanged event.
    /// </summary>
    public class ActiveGraphChangedEventArgs : EventArgs
    {
        /// <summary>
        /// OldItem is null when the first active item is chosen, and NewItem is null when the
        /// collection is cleared or no visible replacement exists.
        /// </summary>
        public readonly GraphWrapper OldItem;
        public readonly GraphWrapper NewItem;
        public ActiveGraphChangedEventArgs(GraphWrapper oldItem, GraphWrapper newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }
    }


    /// <summary>
    /// Argument for the ItemAdded/ItemRemoved event.
    /// </summary>
    public class GraphChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The wrapper that was added or removed; after a removal it may already be disposed.
        /// </summary>
        public readonly GraphWrapper Item;
        public GraphChangedEventArgs(GraphWrapper item)
        {
            Item = item;
        }
    }
}
