/*
 * Keeps an unordered list of time/value points, together with a running bounding rectangle of the
 * accepted points; the list grows through AddSample and AddSamples. Additions, Clear and range
 * queries lock on the instance itself, and each change raises OnDataChanged after the lock is
 * released. GetDataRange merges the rectangle with optional user limits, and table reads copy
 * points out with the Y transform applied. FindPointByX is unsupported because the list is not
 * kept in time order. After Dispose, Clear and the Add methods do nothing.
 */
using Altalia.Common;
using Altalia.Signals;
using System;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Signals
{
    public class SignalSimple : IDataSourceTable, IDataSourceSimple, IDisposable
    {
        /// <summary>
        /// Set once by Dispose and checked first by Clear and the Add methods.
        /// </summary>
        protected bool _disposed = false;
        /// <summary>
        /// Область визуализации данных
        /// </summary>
        protected RectD _sensRect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN);
        /// <summary>
        /// Максимальные и минимальные значения X и Y среди данных
        /// </summary>
        protected RectD _dataRect = new RectD(0,0,0,0);
        /// <summary>
        /// Данные
        /// </summary>
        protected List<DataSample> _data = new List<DataSample>();
        public LinearTransform Transform = new LinearTransform();
        public RectD SensorRange
        {
            get
            {
                return new RectD(_sensRect);
            }
            set
            {
                _sensRect = new RectD(value);
            }
        }

        /// <summary>
        /// GetPointAdditionalInfo returns this for every point.
        /// </summary>
        public string DefaultCommentForMarkers = "";

        /// <summary>
        /// Очистить данные из сигнала
        /// </summary>
        /// <param name="raiseDataChanged"></param>
        public void Clear(Boolean raiseDataChanged)
        {
            if (_disposed)
            {
                return;
            }

            // The rectangle goes back to all zeros, as in a new instance, and the next added point
            // reseeds it.
            lock (this)
            {
                _data.Clear();
                _dataRect = new RectD(0, 0, 0, 0);
            }

            if (raiseDataChanged)
            {
                _DataChanged();
            }
        }
        /// <summary>
        /// Добавить одну точку
        /// </summary>
        /// <param name="data">Данные</param>
        public virtual void AddSample(DataSample data)
        {
            if (_disposed)
            {
                return;
            }

            // A point with an invalid time is dropped without raising OnDataChanged.
            if (!Check.Valid(data.Time))
                return;
            lock (this)
            {
                // The first point seeds the rectangle and must also have a valid value; later
                // points are added with only the time checked.
                if (_data.Count == 0)
                {
                    if (!Check.Valid(data.Value))
                        return;
                    _dataRect.Top = _dataRect.Bottom = data.Value;
                    _dataRect.Left = _dataRect.Right = data.Time;
                }
                else
                    _dataRect.Union(new PointD(data.Time, data.Value));
                _data.Add(data);
            }
            _DataChanged();
        }
        /// <summary>
        /// Добавить пакет точек
        /// </summary>
        /// <param name="data"></param>
        public virtual void AddSamples(List<DataSample> data)
        {
            if (_disposed)
            {
                return;
            }

            // Walks backwards so RemoveAt does not shift entries not yet visited. This edits the
            // caller's list in place, dropping every point whose time is infinite.
            int i = data.Count;
            while (i-- > 0)
            {
                if (Double.IsInfinity(data[i].Time))
                {
                    data.RemoveAt(i);
                }
            }
            lock (this)
            {
                int start = 0;
                if (_data.Count == 0)
                {
                    // On an empty signal, leading points without a valid time and value are cut
                    // from data; if none remain, nothing is stored and no event is raised.
                    if (!_CheckInvalidLeadingSamples(ref data))
                        return;
                    _dataRect.Top = _dataRect.Bottom = data[0].Value;
                    _dataRect.Left = _dataRect.Right = data[0].Time;
                    // data[0] has already seeded the rectangle, so the union starts at the second
                    // point.
                    start = 1;
                }
                for (int j = start; j < data.Count; ++j)
                    _dataRect.Union(new PointD(data[j].Time, data[j].Value));
                _data.AddRange(data);
            }
            _DataChanged();
        }
        /// <summary>
        /// Only an empty signal needs a valid first point; with data already present this just
        /// reports whether samples has anything. Otherwise it finds the first point whose value and
        /// time are both valid, for example index 2, and removes the two points before it. When no
        /// point qualifies, it replaces the caller's list with an empty one through ref and returns
        /// false.
        /// </summary>
        protected bool _CheckInvalidLeadingSamples(ref List<DataSample> samples)
        {
            if (_data.Count > 0)
                return samples.Count > 0;
            int i = 0;
            for (; i < samples.Count; ++i)
            {
                //Бывают отрицательные времена.
                if (Check.Valid(samples[i].Value) && Check.Valid(samples[i].Time))
                    break;
            }
            if (i == samples.Count)
            {
                samples = new List<DataSample>();
                return false;
            }
            if (i != 0)
                samples.RemoveRange(0, i);
            return true;
        }
        /// <summary>
        /// Получить max и min координаты данных и область визуализации
        /// </summary>
        /// <param name="dataRange"></param>
        /// <param name="sensorRange"></param>
        public void GetDataRange(out RectD dataRange, out RectD sensorRange)
        {
            lock (this)
            {
                // With no points the data range is null, and a sensor range is returned only when
                // the user set both Bottom and Top; a missing Left or Right becomes NaN.
                if (PointsCnt == 0)
                {
                    //Если область визуализации задана
                    dataRange = null;
                    if (Check.Valid(_sensRect.Bottom) && Check.Valid(_sensRect.Top))
                    {
                        sensorRange = new RectD(
                        Check.Valid(_sensRect.Left) ? _sensRect.Left : double.NaN,
                        Check.Valid(_sensRect.Right) ? _sensRect.Right : double.NaN,
                        Check.Valid(_sensRect.Bottom) ? _sensRect.Bottom : dataRange.Bottom,
                        Check.Valid(_sensRect.Top) ? _sensRect.Top : dataRange.Top
                        );
                    }
                    else
                    {
                        sensorRange = null;
                    }
                }
                else//Если есть общие данные для графика
                {
                    dataRange = new RectD(_dataRect);
                    sensorRange = new RectD(
                    Check.Valid(_sensRect.Left) ? _sensRect.Left : dataRange.Left,
                    Check.Valid(_sensRect.Right) ? _sensRect.Right : dataRange.Right,
                    Check.Valid(_sensRect.Bottom) ? _sensRect.Bottom : dataRange.Bottom,
                    Check.Valid(_sensRect.Top) ? _sensRect.Top : dataRange.Top
                    );
                }

                // Each non-null range is mapped through the Y transform after the fallbacks are
                // applied.
                if (!Transform.IsEmpty())
                {
                    if (dataRange != null)
                        Transform.RectTransform(ref dataRange);
                    if (sensorRange != null)
                        Transform.RectTransform(ref sensorRange);
                }
            }
        }
        public event SignalAbstractEventDelegate OnDataChanged;
        protected void _DataChanged()
        {
            if (OnDataChanged != null)
                OnDataChanged();
        }
        public long PointsCnt
        {
            get
            {
                lock (this)
                {
                    return _data.Count;
                }
            }
        }
        /// <summary>
        /// An index outside the list reads as 0.0 rather than throwing, and this read takes no
        /// lock.
        /// </summary>
        public double GetPointTime(long nIndex, bool assumeOptimizedLockCall)
        {
            if (nIndex >= _data.Count || nIndex < 0)
                return 0.0;
            return _data[(int)nIndex].Time;
        }
        public double GetPointValue(long nIndex)
        {
            if (nIndex >= _data.Count || nIndex < 0)
                return 0.0;
            return _data[(int)nIndex].Value;
        }
        public virtual long FindPointByX(double x)
        {
            throw new NotSupportedException("SignalSimple does not support FindPointByX. It contains unsorted data and should not be used in Table or PlotterX_t");
        }
        public virtual bool GetTableData(long index, int count, ref DataSample[] data)
        {
            // A zero count, or an index at or past the end, gives an empty array and still reports
            // success.
            if (count == 0 || index >= _data.Count)
            {
                if (data == null)
                    data = new DataSample[0];
                else
                    Array.Resize(ref data, 0);
                return true;
            }
            // Count is clamped to the remaining points and never goes below zero: with 10 points,
            // index 8 and count 5, two points are copied.
            count = Math.Max(0, (Math.Min(count, _data.Count - (int)index)));
            if (data == null)
                data = new DataSample[count];
            else if (data.Length != count)
                Array.Resize(ref data, count);
            _data.CopyTo((int)index, data, 0, count);
            if (!Transform.IsEmpty())
                Transform.ListTransform(data);
            return true;
        }

        public virtual string GetPointAdditionalInfo(long nIndex)
        {
            return DefaultCommentForMarkers;
        }

        

        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // The flag is set first, so later Clear and Add calls return before touching the list,
            // which is null afterwards.
            _disposed = true;
            _data.Clear();
            _data = null;
        }

     
    }
}
