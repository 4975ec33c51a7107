/*
 * Implements a set of comparable values as a list kept in ascending order without duplicates, so
 * membership tests use binary search and set algebra runs as linear merges of two sorted lists.
 * The operators +, - and * build new sets for union, difference and intersection, while Union,
 * Exclusion and Intersection change this set in place. The overloads taking sequences first build
 * a Set from the argument; those taking single elements use binary search. A cached hash code is
 * reset to 0 by the deduplication step and by mutating methods and is recomputed on demand. Equals
 * compares cached hashes first when both are set, then the elements in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Altalia.Cryptography;

namespace Altalia.Common
{
    public class Set<T> : IEnumerable<T> where T : IComparable<T>
    {
        /// <summary>
        /// The merge loops and BinarySearch depend on this order, which is defined by T.CompareTo.
        /// </summary>
        private readonly List<T> _elems = new List<T>(); //sorted list without duplicates always
        /// <summary>
        /// Zero means not computed, so a real hash of zero is simply recomputed on every call.
        /// </summary>
        private int _hashCode = 0; //equal to 0 if object was changed, else hashcode

        public Set()
        {
        }

        /// <summary>
        /// A single element is already sorted and unique.
        /// </summary>
        public Set(T elem)
        {
            _elems.Add(elem);
        }

        public Set(IEnumerable<T> elems)
        {
            // Sorting first puts duplicates next to each other, which is what RemoveDuplicates
            // expects.
            _elems.AddRange(elems);
            _elems.Sort();
            RemoveDuplicates();
        }

        /// <summary>
        /// Compacts the sorted list in place, keeping the first of each run of equal elements; r
        /// reads and w writes, with w never ahead of r. Example: [1,2,2,3,3,3,4] becomes [1,2,3,4].
        /// </summary>
        private void RemoveDuplicates()
        {
            _hashCode = 0;
            int r; //poiont to current examined element
            int w; //poiont to current slot, where element must be moved to (if must be)
            // Elements before the first adjacent equal pair are already in place, so w starts at
            // that pair's second element, the first slot to overwrite.
            for (r = 1; r < _elems.Count; ++r) //pass elements before the first duplicate, they have correct position
                if (_elems[r - 1].CompareTo(_elems[r]) == 0) break;
            w = r;
            do
            {
                // Steps over the duplicate at r; the loop then advances through the rest of the
                // equal run until an element differs from its predecessor.
                ++r; //skip (don't move) element, which is a candidate for duplicate
                for (; r < _elems.Count; ++r) //look for the duplicate
                    if (_elems[r - 1].CompareTo(_elems[r]) != 0) break;
                if (r >= _elems.Count) break; //if end of list reached - done

                // Copies the first element of the next run down to w; the following loop copies
                // distinct elements until another equal pair stops it, and the outer loop repeats.
                _elems[w++] = _elems[r++]; //don't include duplicate
                for (; r < _elems.Count; ++r) //pass all dumplicates
                {
                    if (_elems[r - 1].CompareTo(_elems[r]) == 0) break;
                    _elems[w++] = _elems[r]; //move not equal to previous element
                }
            } while (r < _elems.Count);
            // Drops the tail beyond the last written slot; with no duplicates w reaches Count and
            // nothing is removed.
            if (w < _elems.Count) _elems.RemoveRange(w, _elems.Count - w);
        }

        public void Clear()
        {
            _hashCode = 0;
            _elems.Clear();
        }
        public bool Contains(T a)
        {
            return _elems.BinarySearch(a) >= 0;
        }

        /// <summary>
        /// Returns the position in sorted order, or -1 instead of BinarySearch's negative insertion
        /// point.
        /// </summary>
        public int IndexOf(T a)
        {
            int p = _elems.BinarySearch(a);
            return p >= 0 ? p : -1;
        }

        public bool IsEmpty => _elems.Count == 0;
        public int Count => _elems.Count;
        /// <summary>
        /// Indexes the sorted order, so this[0] is the smallest element.
        /// </summary>
        public T this[int i] => _elems[i];

        /// <summary>
        ///     Union of two groups
        /// </summary>
        public static Set<T> operator +(Set<T> a, Set<T> b)
        {
            var res = new Set<T>();
            res._elems.Capacity = a._elems.Count + b.Count;
            int i = 0, j = 0;
            // Two-pointer merge: the smaller head is taken, and on equal heads a's element is kept
            // and b's skipped, e.g. {1,3} + {2,3} gives {1,2,3}.
            while (i < a._elems.Count && j < b._elems.Count)
            {
                int cmp = a._elems[i].CompareTo(b._elems[j]);

                if (cmp < 0) res._elems.Add(a._elems[i++]);
                else if (cmp > 0) res._elems.Add(b._elems[j++]);
                else
                {
                    res._elems.Add(a._elems[i++]);
                    ++j;
                }
            }
            // At most one tail remains; it is sorted and larger than everything already added.
            if (i < a._elems.Count) res._elems.AddRange(a._elems.GetRange(i, a._elems.Count - i));
            if (j < b._elems.Count) res._elems.AddRange(b._elems.GetRange(j, b._elems.Count - j));
            return res;
        }

        /// <summary>
        ///     Difference of two groups
        /// </summary>
        public static Set<T> operator -(Set<T> a, Set<T> b)
        {
            var res = new Set<T>();
            res._elems.Capacity = a._elems.Count;
            int i = 0, j = 0;
            // Keeps the elements of a that b lacks: {1,2,3} - {2,4} yields {1,3}.
            while (i < a._elems.Count && j < b._elems.Count)
            {
                int cmp = a._elems[i].CompareTo(b._elems[j]);
                if (cmp < 0) res._elems.Add(a._elems[i++]);
                else if (cmp > 0) ++j;
                else
                {
                    ++i;
                    ++j;
                }
            }
            // Leftover elements of a exceed all of b, so they all survive; leftovers of b do not
            // matter.
            if (i < a._elems.Count) res._elems.AddRange(a._elems.GetRange(i, a._elems.Count - i));
            return res;
        }

        /// <summary>
        ///     Intersection of two groups
        /// </summary>
        public static Set<T> operator *(Set<T> a, Set<T> b)
        {
            var res = new Set<T>();
            res._elems.Capacity = Math.Min(a._elems.Count, b._elems.Count);
            int i = 0, j = 0;
            // Only equal heads are emitted: {1,2,3} * {2,3,5} yields {2,3}.
            while (i < a._elems.Count && j < b._elems.Count)
            {
                int cmp = a._elems[i].CompareTo(b._elems[j]);
                if (cmp < 0) ++i;
                else if (cmp > 0) ++j;
                else
                {
                    res._elems.Add(a._elems[i]);
                    ++i;
                    ++j;
                }
            }
            return res;
        }

        /// <summary>
        /// Same merge as operator +, but the result replaces this set's contents.
        /// </summary>
        public void Union(Set<T> other)
        {
            _hashCode = 0;
            var all = new List<T>(_elems.Count + other.Count);
            int i = 0, j = 0;
            while (i < _elems.Count && j < other._elems.Count)
            {
                int cmp = _elems[i].CompareTo(other._elems[j]);

                if (cmp < 0) all.Add(_elems[i++]);
                else if (cmp > 0) all.Add(other._elems[j++]);
                else
                {
                    all.Add(_elems[i++]);
                    ++j;
                }
            }
            if (i < _elems.Count) all.AddRange(_elems.GetRange(i, _elems.Count - i));
            if (j < other._elems.Count) all.AddRange(other._elems.GetRange(j, other._elems.Count - j));
            // Copied back through Clear and AddRange because _elems is readonly and cannot be
            // reassigned.
            _elems.Clear();
            _elems.AddRange(all);
        }

        /// <summary>
        /// In-place difference: removes each element also present in other, by the same merge as
        /// operator -.
        /// </summary>
        public void Exclusion(Set<T> other)
        {
            _hashCode = 0;
            var all = new List<T>(_elems.Count);
            int i = 0, j = 0;
            while (i < _elems.Count && j < other._elems.Count)
            {
                int cmp = _elems[i].CompareTo(other._elems[j]);
                if (cmp < 0) all.Add(_elems[i++]);
                else if (cmp > 0) ++j;
                else
                {
                    ++i;
                    ++j;
                }
            }
            if (i < _elems.Count) all.AddRange(_elems.GetRange(i, _elems.Count - i));
            _elems.Clear();
            _elems.AddRange(all);
        }

        /// <summary>
        /// In-place intersection by the same merge as operator *; an empty other empties this set.
        /// </summary>
        public void Intersection(Set<T> other)
        {
            _hashCode = 0;
            var all = new List<T>(Math.Min(_elems.Count, other._elems.Count));
            int i = 0, j = 0;
            while (i < _elems.Count && j < other._elems.Count)
            {
                int cmp = _elems[i].CompareTo(other._elems[j]);
                if (cmp < 0) ++i;
                else if (cmp > 0) ++j;
                else
                {
                    all.Add(_elems[i]);
                    ++i;
                    ++j;
                }
            }
            _elems.Clear();
            _elems.AddRange(all);
        }

        /// <summary>
        ///     Union of two groups
        /// </summary>
        public static Set<T> operator +(Set<T> a, IEnumerable<T> b)
        {
            // The sequence becomes a Set first, which sorts and deduplicates it so the merge's
            // precondition holds; the in-place sequence overloads below do the same.
            return a + new Set<T>(b);
        }

        /// <summary>
        ///     Difference of two groups
        /// </summary>
        public static Set<T> operator -(Set<T> a, IEnumerable<T> b)
        {
            return a - new Set<T>(b);
        }

        /// <summary>
        ///     Intersection of two groups
        /// </summary>
        public static Set<T> operator *(Set<T> a, IEnumerable<T> b)
        {
            return a*new Set<T>(b);
        }

        public void Union(IEnumerable<T> other)
        {
            Union(new Set<T>(other));
        }

        public void Exclusion(IEnumerable<T> other)
        {
            Exclusion(new Set<T>(other));
        }

        public void Intersection(IEnumerable<T> other)
        {
            Intersection(new Set<T>(other));
        }

        /// <summary>
        /// Union is symmetric, so the element-first form forwards to the set-first operator.
        /// </summary>
        public static Set<T> operator +(T other, Set<T> a)
        {
            return a + other;
        }

        /// <summary>
        ///     Union of two groups
        /// </summary>
        public static Set<T> operator +(Set<T> a, T other)
        {
            // Copies a through the sequence constructor so a stays unchanged; BinarySearch's
            // complement gives the insertion point that keeps the order, and an element already
            // present is left as is.
            var all = new Set<T>(a);
            int i = all._elems.BinarySearch(other);
            if (i < 0) all._elems.Insert(~i, other);
            return all;
        }

        /// <summary>
        ///     Difference of two groups
        /// </summary>
        public static Set<T> operator -(Set<T> a, T other)
        {
            var all = new Set<T>(a);
            int i = all._elems.BinarySearch(other);
            if (i >= 0) all._elems.RemoveAt(i);
            return all;
        }

        /// <summary>
        /// Element minus set: empty when a contains the element, otherwise a one-element set.
        /// </summary>
        public static Set<T> operator -(T other, Set<T> a)
        {
            int i = a._elems.BinarySearch(other);
            if (i >= 0) return new Set<T>();
            return new Set<T>(other);
        }

        /// <summary>
        ///     Intersection of two groups
        /// </summary>
        public static Set<T> operator *(T other, Set<T> a)
        {
            return a*other;
        }

        /// <summary>
        /// Intersection with one element is that element alone if present, otherwise empty.
        /// </summary>
        public static Set<T> operator *(Set<T> a, T other)
        {
            int i = a._elems.BinarySearch(other);
            if (i < 0) return new Set<T>();
            return new Set<T>(other);
        }

        public void Union(T other)
        {
            // _hashCode is reset only when the element is actually inserted; an element already
            // present leaves the set and its cached hash untouched.
            int i = _elems.BinarySearch(other);
            if (i < 0)
            {
                _hashCode = 0;
                _elems.Insert(~i, other);
            }
        }

        public void Exclusion(T other)
        {
            int i = _elems.BinarySearch(other);
            if (i >= 0)
            {
                _hashCode = 0;
                _elems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Clears unconditionally, so afterwards the set holds only other, and only when it was
        /// already present.
        /// </summary>
        public void Intersection(T other)
        {
            int i = _elems.BinarySearch(other);
            _hashCode = 0;
            _elems.Clear();
            if (i >= 0) _elems.Add(other);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _elems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _elems.GetEnumerator();
        }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(this, other)) return true;
            var v = other as Set<T>;

            if (v == null) return false;

            // Cached hashes are compared only when both are non-zero, since zero means not yet
            // computed.
            if (_hashCode != 0 && v._hashCode != 0 && _hashCode != v._hashCode) return false;

            if (v._elems.Count != _elems.Count) return false;
            // Both lists are sorted and deduplicated, so equal sets match element by element,
            // compared with CompareTo rather than Equals.
            for (int i = 0; i < _elems.Count; i++)
                if (_elems[i].CompareTo(v._elems[i]) != 0) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Computed lazily through HashCoder and cached until a mutating method resets it to
            // zero.
            if (_hashCode == 0) _hashCode = HashCoder.GetHashCode(this);
            return _hashCode;
        }
    }
}
