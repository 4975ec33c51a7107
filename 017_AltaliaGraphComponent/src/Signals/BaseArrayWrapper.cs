/*
 * Base for signals whose Y values sit in an array held by a subclass, which supplies only Length
 * and GetY. X for each point comes from another wrapper, from a float array, or from XOrigin plus
 * index times XFactor, in that order of preference. The data bounding rectangle is rebuilt lazily:
 * setters and RefreshDataRange only raise a flag, and GetDataRange scans all points when the flag
 * is set. GetGraphData reduces the visible points to about one sample per screen column for
 * drawing, and GetTableData copies points out for a table; both work under the SyncObj lock.
 */
using Altalia.Common;
using Altalia.Signals;
using System;
using System.Collections.Generic;
namespace Altalia.GraphComponent.Signals
{
    public abstract class BaseArrayWrapper : IDataSource, IDataSourceGraph, IDataSourceSimple, IDataSourceTable
    {
        double _xFactor = 1.0;
        double _xOrigin;
        float[]? _xAsArray;
        BaseArrayWrapper? _xAsWrapper;
        /// <summary>
        /// NaN on a side means the user set no limit there, and GetDataRange then takes that side
        /// from the data.
        /// </summary>
        RectD _sensRect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN);
        RectD _dataRect = new RectD(0, 0, 0, 0);
        public object SyncObj { get; } = new();
        public LinearTransform Transform = new();

        /// <summary>
        /// Starts true, so the first GetDataRange scans even if nothing has marked the range.
        /// </summary>
        bool _needRefreshDataRange = true;

        /// <summary>
        /// Always rescans on every GetDataRange. OnSetData lets the subclass array setters mark a
        /// rescan. Manual rescans only after an explicit RefreshDataRange, or the first time.
        /// </summary>
        public enum EnumRefreshDataRangeStrategy
        {
            Always,
            Manual,
            OnSetData
        }

        public abstract int Length { get; }

        public EnumRefreshDataRangeStrategy RefreshDataRangeStrategy { get; set; } = EnumRefreshDataRangeStrategy.OnSetData;
        /// <summary>
        /// Возвращает значение i-ого массива.
        /// </summary>
        /// <param name="idx">Индекс в массиве</param>
        public abstract float GetY(int idx);
        /// <summary>
        /// Возвращает или задает коэффициент масштабирования оси X. Шаг времени в секундах.
        /// </summary>
        public double XFactor
        {
            get => _xFactor;
            set
            {
                // The check uses the value as given, before Math.Abs, so setting -0.5 over a
                // stored 0.5 keeps 0.5 but still raises DataChanged; negative steps are always
                // stored as positive.
                if (_xFactor == value) return;
                _xFactor = Math.Abs(value);
                DataChanged();
            }
        }
        /// <summary>
        /// Возвращает или задает время первой точки. Применяется если XAsArray не установлен.
        /// </summary>
        public double XOrigin
        {
            get => _xOrigin;
            set
            {
                if (_xOrigin == value) return;
                _xOrigin = value;
                DataChanged();
            }
        }
        /// <summary>
        /// Возвращает или задает массив времён.
        /// </summary>
        public float[]? XAsArray
        { 
            get => _xAsArray;
            set
            {
                lock (SyncObj)
                {
                    _xAsArray = value;
                }
                DataChanged();
            }
        }
        /// <summary>
        /// Возвращает или задает источник (поток) времён.
        /// </summary>
        public BaseArrayWrapper? XAsWrapper
        {
            get => _xAsWrapper;
            set
            {
                lock (SyncObj)
                {
                    _xAsWrapper = value;
                }
                DataChanged();
            }
        }
        public RectD SensorRange
        {
            get { return _sensRect; }
            set
            {
                if (value == null)
                {
                    _sensRect = new RectD();
                }
                else
                {
                    _sensRect = new RectD(value);
                }
            }
        }
        /// <summary>
        /// Обновляет внутренние данные о минимальных и максимальных значениях данных.
        /// </summary>
        public void RefreshDataRange()
        {
            // Only marks the range as stale; the scan runs inside the next GetDataRange, so many
            // data changes cost a single scan.
            _needRefreshDataRange = true;
        }
        void RefreshDataRangeInternal()
        {
            if (!_needRefreshDataRange)
            {
                return;
            }

            // The flag is cleared and the rectangle reset before scanning, so an empty signal
            // yields a fresh default RectD and is not rescanned until marked again.
            _needRefreshDataRange = false;
            _dataRect = new RectD();

            lock (SyncObj)
            {
                if (PointsCnt < 1)
                {
                    return;
                }

                // The first point seeds all four sides, so Union only widens from real data and
                // never from zero.
                _dataRect.Left = _dataRect.Right = GetPointTime(0);
                _dataRect.Top = _dataRect.Bottom = GetY(0);

                for (int i = 1; i < PointsCnt; i++)
                {
                    _dataRect.Union(GetPointTime(i), GetY(i));
                }
            }
        }
        /// <summary>
        /// Возвращает Rect с минимальными и максимальными координатами данных.
        /// </summary>
        /// <param name="dataRange">Max and Min координаты.</param>
        /// <param name="sensorRange">Max and Max координаты, которые указал пользователь.</param>
        public void GetDataRange(out RectD dataRange, out RectD sensorRange)
        {
            lock (SyncObj)
            {
                if (RefreshDataRangeStrategy == EnumRefreshDataRangeStrategy.Always)
                {
                    RefreshDataRange();
                }

                RefreshDataRangeInternal();
                dataRange = new RectD(_dataRect);
                // Each side falls back on its own: with only Top set by the user, the other three
                // sides come from the scanned data.
                sensorRange = new RectD(
                    Check.Valid(_sensRect.Left) ? _sensRect.Left : _dataRect.Left,
                    Check.Valid(_sensRect.Right) ? _sensRect.Right : _dataRect.Right,
                    Check.Valid(_sensRect.Bottom) ? _sensRect.Bottom : _dataRect.Bottom,
                    Check.Valid(_sensRect.Top) ? _sensRect.Top : _dataRect.Top
                    );
                // The transform is applied after the fallback, so user limits are given in raw
                // units and come back transformed.
                if (!Transform.IsEmpty())
                {
                    Transform.RectTransform(ref dataRange);
                    Transform.RectTransform(ref sensorRange);
                }
            }
        }
        /// <summary>
        /// Подключить метод, который вызывается после изменения данных.
        /// </summary>
        public event SignalAbstractEventDelegate OnDataChanged;
        /// <summary>
        /// Вызывает метод, который оповещает подписчиков о необходимости обновить сигнал.
        /// </summary>
        public void DataChanged()
        {
            OnDataChanged?.Invoke();
        }
        /// <summary>
        /// Возвращает количество точек.
        /// </summary>
        public long PointsCnt
        {
            get
            {
                lock (SyncObj)
                {
                    return Length;
                }
            }
        }
        /// <summary>
        /// Возвращает время точки.
        /// </summary>
        /// <param name="nIndex">Индекс точки</param>
        /// <param name="assumeOptimizedLockCall">В случае оптимизации блокировки</param>
        /// <returns></returns>
        public double GetPointTime(long nIndex, bool assumeOptimizedLockCall = false)
        {
            // An X source shorter than the Y data gives NaN for the extra points instead of
            // throwing.
            if (_xAsWrapper != null)
            {
                if (nIndex >= _xAsWrapper.Length)
                {
                    return double.NaN;
                }
                return _xAsWrapper.GetY((int)nIndex);
            }
            else if (_xAsArray != null)
            {
                if (nIndex >= _xAsArray.Length)
                {
                    return double.NaN;
                }
                return _xAsArray![nIndex];
            }
            // Example: XOrigin 2.0 and XFactor 0.5 put index 4 at time 4.0.
            return _xOrigin + nIndex * _xFactor;
        }
        /// <summary>
        /// Возвращает значение точки.
        /// </summary>
        /// <param name="idx">Индекс точки</param>
        public float GetPointValue(long idx)
        {
            // Applies the Y transform; GetGraphData instead reads raw GetY values and transforms
            // its whole result at the end.
            if (Transform.IsEmpty())
                return GetY((int)idx);
            return Transform.ValueTransform(GetY((int)idx));
        }
        /// <summary>
        /// Получить индексы точек, между которыми попадает x.
        /// </summary>
        /// <param name="x">Координата.</param>
        public long FindPointByX(double x)
        {
            if (_xAsArray == null && _xAsWrapper == null)
            {
                // Ceiling gives the first index whose time is at or after x: origin 0, factor 0.5
                // and x 1.2 give 2.4, so index 3 (time 1.5).
                return (long)Math.Ceiling((x - _xOrigin) / _xFactor);
            }
            throw new NotSupportedException("SignalArrayWrapper does not support FindPointByX in this mode. If XAsArray or XAsWrapper setted It contains unsorted data and should not be used in Table or PlotterX_t");
        }
        /// <summary>
        /// Получить участок данных.
        /// </summary>
        /// <param name="index">Индекс первой точки.</param>
        /// <param name="count">Требуемое число элементов.</param>
        /// <param name="data">Выходной массив данных.</param>
        public bool GetTableData(long index, int count, ref DataSample[] data)
        {
            lock (SyncObj)
            {
                if (PointsCnt < 1)
                {
                    return false;
                }

                if (index < 0 || index >= PointsCnt) 
                {
                    return false;
                }

                if (count < 0)
                {
                    return false;
                }

                // Count is clamped to the points that are left: with 10 points, index 7 and count
                // 5, three points are copied.
                if (count > PointsCnt - index)
                    count = (int)(PointsCnt - index);

                // Array.Resize creates the array when data is null and otherwise sizes it to
                // exactly count items.
                Array.Resize<DataSample>(ref data, count);

                for (int j = 0; j < count; ++j)
                {
                    var i = index + j;
                    data[j] = new DataSample(GetPointTime(i), GetPointValue(i));
                }
            }

            return true;
        }
        /// <summary>
        /// Получить дополнительную информацию о точке.
        /// Используется в таблице.
        /// </summary>
        /// <param name="nIndex">Индекс точки.</param>
        public string GetPointAdditionalInfo(long nIndex)
        {
            return string.Empty;
        }
        
        /// <summary>
        /// Each pixel column gets one sample whose min and max points span all data falling into
        /// it, so the drawn line keeps spikes without plotting every point. Points mapped off
        /// screen are kept one by one. Because FindPointByX throws when XAsArray or XAsWrapper is
        /// set, this method also throws in those modes unless it is overridden.
        /// </summary>
        public virtual bool GetGraphData(IAxis xAxis, ref GraphSample[] data, AbortFlag asyncAbort)
        {
            if (xAxis.Length == 0 || PointsCnt < 1)
            {
                Array.Resize(ref data, 0);
                return true;
            }

            // Two entries per column is only a starting capacity; the list grows if more
            // off-screen points are added.
            List<GraphSample> samples = new List<GraphSample>(xAxis.Length * 2);

            lock (SyncObj)
            {
                // One point before the left edge is included, and FindPointByX on the right edge
                // already returns the first point at or past it, so lines run to both borders.
                long indexStart = FindPointByX(xAxis.MinValue) - 1;
                long indexEnd = FindPointByX(xAxis.MaxValue);
                //Выперли за пределы
                if (indexStart < 0)
                    indexStart = 0;
                if (indexEnd >= PointsCnt)
                    indexEnd = PointsCnt - 1;
                // The range inverts when the whole axis lies after the last point or before the
                // first one.
                if (indexStart > indexEnd)
                {
                    Array.Resize(ref data, 0);
                    return true;
                }
                // A single visible point skips the column merge but is still transformed like the
                // general result.
                if (indexStart == indexEnd)
                {
                    var time = GetPointTime(indexStart);
                    int sc = (int)Math.Floor(xAxis.ValueToScreenSaturated(time));
                    samples.Add(new GraphSample(sc, new PointD(time, GetY((int)indexStart))));
                    Array.Resize(ref data, samples.Count);
                    samples.CopyTo(data, 0);
                    Transform.ListTransform(data);
                    return true;
                }

                GraphSample? resultSample = null;
                PointD point;
                int xScreenCoord;

                // Trace: times that map to columns 5, 5 and 6 give a pending sample at 5, then a
                // min/max update for the second point, then a flush and a new pending sample at 6.
                for (long index = indexStart; index <= indexEnd; ++index)
                {
                    var time = GetPointTime(index);
                    point = new PointD(time, GetY((int)index));
                    xScreenCoord = (int)Math.Floor(xAxis.ValueToScreenSaturated(time));
                    // An off-screen point first flushes the pending column, so output order
                    // follows the data.
                    if (xScreenCoord < 0 || xScreenCoord >= xAxis.Length)
                    {
                        if (resultSample != null)
                        {
                            samples.Add(resultSample.Value);
                            resultSample = null;
                        }

                        samples.Add(new GraphSample(xScreenCoord, point));
                    }
                    else if (resultSample == null)
                    {
                        resultSample = new GraphSample(xScreenCoord, point);
                    }
                    else if (resultSample.Value.ScreenPosX == xScreenCoord)
                    {
                        resultSample = UpdateGraphSample(resultSample.Value, point);
                    }
                    else
                    {
                        samples.Add(resultSample.Value);
                        resultSample = new GraphSample(xScreenCoord, point);
                    }
                }

                // The loop itself never flushes the last pending column.
                if (resultSample != null)
                {
                    samples.Add(resultSample.Value);
                }

                Array.Resize(ref data, samples.Count);
                samples.CopyTo(data, 0);
                Transform.ListTransform(data);
            }

            return true;
        }

        /// <summary>
        /// GraphSample is a value type (it is used through Nullable), so the parameter is a copy
        /// and the updated copy must be returned and stored by the caller. Discontinuity points
        /// never change the extremes, and a discontinuity already stored as min or max is replaced
        /// by the first real point.
        /// </summary>
        GraphSample UpdateGraphSample(GraphSample sample, PointD point)
        {
            if (PointD.IsDiscontinuity(point))
                return sample;
            if (PointD.IsDiscontinuity(sample.MinPoint) || sample.MinPoint.Y > point.Y)
                sample.MinPoint = point;
            if (PointD.IsDiscontinuity(sample.MaxPoint) || sample.MaxPoint.Y < point.Y)
                sample.MaxPoint = point;
            return sample;
        }
    }
}
