/*
 * Keeps a value in two slots: writers set Public, and Synchronize copies it into Protected under a
 * shared lock, so readers of Protected see it only as of the last synchronization. BufferedArray
 * holds a fixed set of such values, each started at the same default, and synchronizes or polls
 * them together.
 */
using System;

namespace ValreNor
	{
    public class BufferedValue<T>
        {
        public BufferedValue()
            : this(default(T))
            {
            }

        T _public;
        T _protected;
        object _lock = new object();

        public BufferedValue(T value)
            {
            _public = value;
            _protected = value;
            }

        public T Public
            {
            get { return _public; }
            // The setter takes the same lock as Synchronize, so a write cannot land between the
            // copy and the comparison there.
            set
                {
                lock (_lock)
                    _public = value;
                }
            }

        public T Protected
            {
            get
                {
                lock (_lock)
                    return _protected;
                }
            }

        /// <summary>
        /// Returns true when the newly copied value differs from the previous Protected one;
        /// object.Equals treats two nulls as equal.
        /// </summary>
        public bool Synchronize()
            {
            T old;
            lock (_lock)
                {
                old = _protected;
                _protected = Public;
                return !object.Equals(old, Public);
                }
            }

        public bool Changed
            {
            get
                {
                lock (_lock)
                    return !object.Equals(_protected, Public);
                }
            } // Changed
        }

    public class BufferedArray<T>
        {
        BufferedValue<T>[] _Items;

        public BufferedArray(int size, T defValue)
            {
            _Items = new BufferedValue<T>[size];
            for (int i = 0; i < _Items.Length; i++)
                _Items[i] = new BufferedValue<T>(defValue);
            }

        public BufferedValue<T> this[int i] { get { return this._Items[i]; } }
        public int Length { get { return _Items.Length; } }
        public bool SynchronizeAll()
            {
            bool changed = false;
            for (int i = 0; i < _Items.Length; i++)
                changed |= this._Items[i].Synchronize();
            return changed;
            }

        public bool AnyChanged
            {
            get
                {
                bool flag = false;
                for (int i = 0; i < _Items.Length; i++)
                    flag |= this._Items[i].Changed;
                return flag;
                }
            }
        }



    }
