/*
 * Sorted list of axes that owns its members. Insertion uses BinarySearch to keep the default Axis
 * ordering, sets this collection as each axis's Owner, subscribes to its ImageModified event and
 * renumbers Index and IndexVisible. Removal undoes each of those steps and can also dispose the
 * axis. Most members lock on the collection itself, and many throw ObjectDisposedException once
 * Dispose has cleared and disposed all axes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Graph.Axes
{
	public class AxisCollection : ICollection<Axis>, IDisposable
	{
		private readonly List<Axis> _items = new List<Axis>();

		public Axis this[int index]
		{
			get { return _items[index]; }
		}

		/// <summary>
		/// Returns a copy taken under the lock, so callers can iterate it while the collection
		/// changes.
		/// </summary>
		public List<Axis> Items
		{
			get
			{
				lock (this)
				{
					if(_disposed)
						throw new ObjectDisposedException("AxisCollection");
					return new List<Axis>(_items);
				}
			}
		}

		public List<Axis> VisibleItems
		{
			get
			{
				lock (this)
				{
					if (_disposed)
						throw new ObjectDisposedException("AxisCollection");
					var list = new List<Axis>(_items.Count);
					var visIdx = -1;
					foreach (var item in _items)
					{
						var vis = item.Visible;
						// Reading this property also renumbers IndexVisible, so it picks up
						// visibility changes made since the last renumbering.
						item.IndexVisible = vis ? ++visIdx : -1;
						if (vis)
							list.Add(item);
					}
					return list;
				}
			}
		}

		public int CountVisible
		{
			get
			{
				lock (this)
				{
					if (_disposed)
						throw new ObjectDisposedException("AxisCollection");
					var cnt = 0;
					foreach (var item in _items)
						if(item.Visible)
							cnt++;
					return cnt;
				}
			}
		}

		public List<Axis> FindAll(Predicate<Axis> match)
		{
			lock (this)
			{
				return _items.FindAll(match);
			}
		}

		void _RemoveAt(int index, bool dispose)
		{
			var item = _items[index];
			_items.RemoveAt(index);
			// Unhooking the event and clearing Owner lets the axis join another collection without
			// still raising this collection's event.
			item.ImageModified -= _OnAxisImageModified;
			item.Owner = null;
			item.Index = -1;
			item.IndexVisible = -1;
			if (dispose)
				item.Dispose();
		}

		void _UpdateIndexes()
		{
			// Owner is assigned here rather than in _Add, so every add path must call this
			// afterwards. For example, visibility true, false, true gives Index 0, 1, 2 and
			// IndexVisible 0, -1, 1.
			var indAll = -1;
			var indVisible = -1;
			foreach (var item in _items)
			{
				if(item.Owner==null)
					item.Owner = this;
				item.Index = ++indAll;
				item.IndexVisible = item.Visible ? ++indVisible : -1;
			}
		}

		public event Axis.ImageModifiedDelegate AxisImageModified;

		private void _OnAxisImageModified(Axis axis, System.Drawing.Size oldSize, System.Drawing.Size newSize)
		{
			if(AxisImageModified!=null)
				AxisImageModified(axis, oldSize, newSize);
		}

		public int Count
		{
			get { lock (this) { return _items.Count; } }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void AddRange(IEnumerable<Axis> items)
		{
			if (items == null)
				throw new ArgumentNullException("items");

			lock (this)
			{
				foreach (var axis in items)
					_Add(axis);
				_UpdateIndexes();
			}
		}

		void _Add(Axis item)
		{
			if(_disposed)
				throw new ObjectDisposedException("AxisCollection");
			if (item == null)
				throw new ArgumentNullException("item");
			// An axis already in this collection is silently ignored; an axis owned by another
			// collection is rejected.
			if (item.Owner != null)
			{
				if (item.Owner == this)
					return;
				throw new ArgumentException(item.Owner == this ? "Item is already present in collection." : "Item belongs to another collection.", "item");
			}
			int index = -1;
			index = _items.BinarySearch(item);
			// A miss yields the bitwise complement of the insertion point. On a hit, the position
			// moves past neighbors with an ordinally equal SortKey, so the new axis goes after
			// them.
			if (index < 0)
				index = ~index; //invert bits to make position
			else
				while (index < _items.Count  &&  string.CompareOrdinal(_items[index].SortKey, item.SortKey) == 0)
					index++;
			
			_items.Insert(index, item);
			item.ImageModified += _OnAxisImageModified;
		}

		public void Add(Axis item)
		{
			lock (this)
			{
				_Add(item);
				_UpdateIndexes();
			}
		}

		public void Clear()
		{
			lock (this)
			{
				if(_disposed)
					return;
				// Removing from the end keeps the remaining indices valid, and each axis is
				// disposed.
				var i = _items.Count;
				while (i-- > 0)
					_RemoveAt(i, true);
			}
		}

		public bool Contains(Axis item)
		{
			lock (this)
			{
				if(_disposed)
					return false;
				return _items.Contains(item);
			}
		}

		public void CopyTo(Axis[] array, int index)
		{
			lock (this)
			{
				if(_disposed)
					throw new ObjectDisposedException("AxisCollection");
				_items.CopyTo(array, index);
			}
		}

		public bool Remove(Axis item)
		{
			return Remove(item, true);
		}

		public bool Remove(Axis item, bool dispose)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			bool removed;
			lock (this)
			{
				if(_disposed)
					throw new ObjectDisposedException("AxisCollection");
				// The axis's own Index is tried first, and IndexOf is used only when that index is
				// stale.
				var ind = item.Index;
				if (ind < 0  ||  ind >= _items.Count  ||  _items[ind] != item)
					ind = _items.IndexOf(item);
				if (ind < 0)
					return false;
				removed = RemoveAt(ind, dispose);
			}
			return removed;
		}

		public bool RemoveAt(int index, bool dispose)
		{
			lock (this)
			{
				if (index < 0 || index >= _items.Count)
					throw new ArgumentOutOfRangeException("index");
				if(_disposed)
					throw new ObjectDisposedException("AxisCollection");
				_RemoveAt(index, dispose);
				_UpdateIndexes();
			}
			return true;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Both enumerators walk the live list without locking, unlike Items, which returns a
			// copy.
			if (_disposed)
				throw new ObjectDisposedException("AxisCollection");
			return _items.GetEnumerator();
		}

		IEnumerator<Axis> IEnumerable<Axis>.GetEnumerator()
		{
			if (_disposed)
				throw new ObjectDisposedException("AxisCollection");
			return _items.GetEnumerator();
		}

		private bool _disposed;

		public void Dispose()
		{
			// The check is repeated inside the lock so that two concurrent calls clear the
			// collection only once.
			if(_disposed)
				return;
			lock (this)
			{
				if(_disposed)
					return;
				Clear();
				_disposed = true;
			}
		}

		public bool IsDisposed { get { return _disposed; } }
	}
}
