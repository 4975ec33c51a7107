using System;
using System.Collections.Generic;
using System.Linq;

namespace MeterFramework.Core.Signal
{
    /// <summary>
    /// Этот класс дополнительно к интерфейсу IDataSource реализует интерфейсы:
    /// * IDataSourceGraph, IDataSourceSimple, IDataSourceTable
    /// Также осуществляет поддержку линейного преобразования значений отсчетов сигнала 
    /// </summary>
    public abstract class BaseSignal : Altalia.Signals.IDataSource, Altalia.Signals.IDataSourceGraph, Altalia.Signals.IDataSourceSimple, Altalia.Signals.IDataSourceTable
    {

        /// <summary>
        /// пустой заглушка
        /// </summary>
        protected static Altalia.Signals.DataSourceEmpty EmptyGraphSignal = new Altalia.Signals.DataSourceEmpty();

        /// <summary>
        /// Активный сигнал
        /// </summary>
        public abstract Altalia.Signals.ISignalFreeTime ActiveSignal { get; }
        /// <summary>
        /// Общее число сигналов
        /// </summary>
        public abstract int SignalCount { get; }

        /// <summary>
        /// Установка активного сигнала по индексу
        /// </summary>
        public virtual int ActiveSignalIndex
        {
            // A single-signal default: the index is always 0 and setting it has no effect.
            // MultiSignal overrides it.
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Доступ к сигналу 
        /// </summary>
        public abstract Altalia.Signals.ISignalFreeTime Signal(int idx);

        /// <summary>
        /// Сигнал с исходными данными (индекс 0)
        /// </summary>
        public Altalia.Signals.ISignalFreeTime Signal() { return Signal(0); }

        /// <summary>
        /// Признак того что сигнал уже открыт (или создан)
        /// </summary>
        public abstract bool IsOpened { get; }

        /// <summary>
        /// Создание сигналов и размещение в каталоге
        /// </summary>
        protected abstract void CreateSignals();
        /// <summary>
        /// Открытие сигналов в каталоге
        /// </summary>
        protected abstract void OpenSignals();
        /// <summary>
        /// Удаление сигналов из памяти
        /// </summary>
        protected abstract void DisposeSignals();

        /// <summary>
        /// Принудительный сброс кеша в файл
        /// </summary>
        public abstract void Save();
        /// <summary>
        /// Удаление файлов, которые остались от сигналов (вызывается после Dispose чтобы файлы освободились) 
        /// </summary>
        protected abstract void DeleteAllSignalFiles();

        /// <summary>
        /// Список файлов, используемых сигналами 
        /// </summary>
        public abstract IEnumerable<string> UsedFiles { get; }

        /// <summary>
        /// Copies the [beg, end] time range into a new signal under destDir with the same ID and
        /// returns the files written there.
        /// </summary>
        public abstract List<string> CropAndSave(string destDir, double beg, double end);

        /// <summary>
        /// Идентификатор сигнала. при открытии сигнала есть возможность задать идентификатор (например если хотим переоткрыть сигнал с тем же файлом)
        /// </summary>
        public Guid ID { get; private set; }

        public string StorageDir { get; private set; }

        /// <summary>
        /// Флаг, что в блоке что-то записано (или можно ожидать что что-то есть)
        /// </summary>
        public bool HasData
        {
            get
            {
                return PointsCnt > 0;
            }
        }

        /// <summary>
        /// Открыть сигнал из каталога с заданным кодом
        /// Если слишком маленький файл или файла нет, то создается новый
        /// </summary>
        public void Open(string storageDir)
        {
            Open(storageDir, Guid.NewGuid());
        }

        /// <summary>
        /// Открыть сигнал из каталога с заданным кодом
        /// Если слишком маленький файл или файла нет, то создается новый
        /// </summary>
        public void Open(string storageDir, Guid id)
        {
            StorageDir = storageDir;
            ID = id;

            // StorageDir and ID must be set before this call because the file names are built from
            // them.
            Reopen();
        }

        /// <summary>
        /// переоткрывает сигнал в рамках уже добавленного контроллера
        /// </summary>
        public void Reopen()
        {
            OpenSignals();
        }

        /// <summary>
        /// Закрыть сигналы и удалить файлы (если необходимо)
        /// </summary>
        public void Close(bool deleteFiles)
        {
            // Closing twice is allowed; the second call does nothing.
            if (!IsOpened)
                return;//уже закрыт                        

            // Data is flushed only when the files are kept; there is no point writing files that
            // are about to be deleted.
            if (!deleteFiles)
                Save();//автосохранение, если сохранение не отменяется

            // Signals must be disposed before deletion so the files are released.
            DisposeSignals();

            if (deleteFiles)
                DeleteAllSignalFiles();
        }


        public void ExportToTxtFile(string file)
        {
            using (System.IO.StreamWriter txt_writer = new System.IO.StreamWriter(file, false))
            {
                int nMaxBufferSize = 1024;
                long nPointIndex = 0;// индекс первой точки, которую будем запрашивать 

                //цикл чтения по N точек
                Altalia.Signals.DataSample[] data = null;
                // Reads 1024 samples per call until GetTableData fails or returns nothing. Each
                // line is time and value separated by a tab, written with the current culture.
                while (GetTableData(nPointIndex, nMaxBufferSize, ref data))
                {
                    if (data.Length < 1)
                        break;

                    foreach (var dat in data)
                        txt_writer.WriteLine("{0}\t{1}", dat.Time, dat.Value);

                    nPointIndex += data.Length;// к следующей порции
                }

                txt_writer.Close();
            }
        }

        //////////////////////////////////////////////////////////////////////////
        // линейное преобразование
        //////////////////////////////////////////////////////////////////////////
        public Altalia.Signals.LinearTransform LinearTransform
        {
            // When closed, returns a default transform and ignores assignments. Only signal 0
            // carries the transform, even for several signals.
            get { if (IsOpened) return Signal(0).Transform; else return new Altalia.Signals.LinearTransform(); }
            set { if (IsOpened) Signal(0).Transform = value; }
        }



        //////////////////////////////////////////////////////////////////////////
        // дополнительные параметры шкал
        //////////////////////////////////////////////////////////////////////////

        public string Units { get; internal set; }

        /// <summary>
        /// NaN means no external limit; GetDataRange keeps the source range unless both limits are
        /// set.
        /// </summary>
        private double _minY = double.NaN;
        private double _maxY = double.NaN;
        /// <summary>
        /// Значения из вне для верхнего/нижнего предела по Y
        /// </summary>
        public double MinY
        {
            get { return _minY; }
            set
            {
                // NaN never equals NaN, so setting NaN always goes on to SetMinMax.
                if (this.MinY == value)
                    return;

                SetMinMax(value, this.MaxY, true);
            }
        }
        public double MaxY
        {
            get { return _maxY; }
            set
            {
                if (this.MaxY == value)
                    return;
                SetMinMax(this.MinY, value, false);
            }
        }

        public void SetMinMax(double min, double max)
        {
            SetMinMax(min, max, true);
        }

        /// <summary>
        /// If min &gt; max, the side named by leftIsMaster wins. Example: SetMinMax(5, 3, true)
        /// gives 5..5, and with false gives 3..3. If either value is NaN, nothing is checked.
        /// </summary>
        public void SetMinMax(double min, double max, bool leftIsMaster)
        {
            if (!double.IsNaN(min) && !double.IsNaN(max) && min > max)
            {
                if (leftIsMaster)
                    max = min;
                else
                    min = max;
            }

            _minY = min;
            _maxY = max;
        }


        //////////////////////////////////////////////////////////////////////////
        // проксирование IDataSource
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Для удобства доступа к сигналу (так можно работать и в случае нескольких сигналов - в этом случае будет только к одному)
        /// </summary>
        protected Altalia.Signals.IDataSource DataSource
        { get { return (this.ActiveSignal != null) ? this.ActiveSignal : EmptyGraphSignal; } }

        public void Clear()
        {
            // Clears every signal, not only the active one.
            for (int i = 0; i < this.SignalCount; i++)
                this.Signal(i).Clear(false);
        }
        //IDataSourceTable
        public bool GetTableData(long fromIndex, int count, ref Altalia.Signals.DataSample[] data)
        {
            return DataSource.GetTableData(fromIndex, count, ref data);
        }
        public double GetPointTime(long nIndex, bool assumeOptimizedLockCall = false)
        {
            return DataSource.GetPointTime(nIndex, assumeOptimizedLockCall);
        }
        public string GetPointAdditionalInfo(long nIndex)
        {
            return DataSource.GetPointAdditionalInfo(nIndex);
        }
        /// <summary>
        /// This overload always returns an empty string and does not go to the data source.
        /// </summary>
        public string GetPointAdditionalInfo(long nIndex, bool pointExistInSubSignal)// from IDataSourceRawTable
        {
            return string.Empty;
        }

        //IDataSourceSimple
        public void GetDataRange(out Altalia.Signals.RectD full_data_range, out Altalia.Signals.RectD sensor_range)
        {
            DataSource.GetDataRange(out full_data_range, out sensor_range);
            // перекрытие значения для Y
            if (!double.IsNaN(_maxY) && !double.IsNaN(_minY))
                sensor_range = new Altalia.Signals.RectD(0, 0, _minY, _maxY);
        }

        //IDataSourceGraph
        public bool GetGraphData(Altalia.Signals.IAxis axis, ref Altalia.Signals.GraphSample[] data_samples, Altalia.Signals.AbortFlag asyncAbort)
        {
            return DataSource.GetGraphData(axis, ref data_samples, asyncAbort);
        }


        //вспомогательные функции
        public long FindPointByX(double x)
        {
            return DataSource.FindPointByX(x);
        }

        public long PointsCnt { get { return DataSource.PointsCnt; } }


        //IDataSource
        public event Altalia.Signals.SignalAbstractEventDelegate OnDataChanged
        {
            // Subscriptions are dropped, so handlers never fire.
            add { /*нет смысла, UI сам обновляется при вызове всяких Invalidate */}
            remove { }
        }

        //////////////////////////////////////////////////////////////////////////
        // вспомогательные методы
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Возвращает первый отсчет данных
        /// </summary>
        public static Altalia.Signals.DataSample GetFirstSample(Altalia.Signals.IDataSource src)
        {
            return GetSample(src, 0);
        }

        /// <summary>
        /// Возвращает последний отсчет данных
        /// </summary>
        public static Altalia.Signals.DataSample GetLastSample(Altalia.Signals.IDataSource src)
        {
            long N = src.PointsCnt;
            // An empty source gives (NaN, NaN) instead of throwing, unlike GetFirstSample.
            if (N < 1)
                return new Altalia.Signals.DataSample(double.NaN, float.NaN);

            return GetSample(src, N - 1);
        }

        /// <summary>
        /// Чтение отсчета по индексу. Возвращает 1 - отсчет, если операция успешна, иначе - исключение
        /// </summary>
        public static Altalia.Signals.DataSample GetSample(Altalia.Signals.IDataSource src, long index)
        {
            if (index < 0 || index >= src.PointsCnt)
                throw new System.IndexOutOfRangeException("An index out of range [0,Signal.PointsCnt]");

            Altalia.Signals.DataSample[] data = new Altalia.Signals.DataSample[1];
            if (!src.GetTableData(index, 1, ref data) || data.Length != 1)
                throw new Exception("Read signal data error");

            return data[0];
        }


        /// <summary>
        /// Копирование сигнала в другой (удаляет предыдущее содержимое)
        /// </summary>
        public static void CopySignal(Altalia.Signals.IDataSource src, Altalia.Signals.ISignalFreeTime dest)
        {
            dest.Clear();

            long nFromPointIndex = 0;
            // Copies in blocks of 4096 samples; dest is cleared first, so its old content is lost.
            const long N = 4096;// шаг чтения за один вызов
            Altalia.Signals.DataSample[] data = null;

            while (src.GetTableData(nFromPointIndex, (int)N, ref data))
            {
                if (data.Length < 1)
                    break;// больше нет записей

                dest.AddSamples(data.ToList());

                nFromPointIndex += data.Length;// к следующей порции
            }
        }

        /// <summary>
        /// Копирование сигнала с обрезкой в другой (удаляет предыдущее содержимое)
        /// </summary>
        public static void CopySignal(Altalia.Signals.IDataSource src, Altalia.Signals.ISignalFreeTime dest, double begTime, double endTime)
        {
            dest.Clear();

            // находим с которой точки начинать копировать. не сдвигаем на левый т.к. может в этой точке еще попадает на интервал
            long nFromPointIndex = src.FindPointByX(begTime);
            const int N = 4096;// шаг чтения за один вызов
            Altalia.Signals.DataSample[] data = null;

            while (src.GetTableData(nFromPointIndex, N, ref data))
            {
                if (data.Length < 1)
                    break;// больше нет записей

                // Samples after endTime are dropped. The index moves on only by the kept count, so
                // a block cut short ends the loop on the next read.
                var newData = data.Where((sample) => { return sample.Time <= endTime; }).ToList();
                if (newData.Count < 1)
                    break;

                dest.AddSamples(newData);

                nFromPointIndex += newData.Count;// к следующей порции
            }
        }


        //////////////////////////////////////////////////////////////////////////
        // утилиты для добавления в выбранные
        //////////////////////////////////////////////////////////////////////////

        public static Altalia.Signals.AddSamplesResult AddSamples(Altalia.Signals.ISignalFreeTime signal, Altalia.Signals.DataSample[] samples, int start, int count)
        {
            if (samples == null)
                throw new ArgumentNullException("samples");
            // An empty array always throws here, because start must be below Length.
            if (start < 0 || start >= samples.Length)
                throw new ArgumentOutOfRangeException("start", "0 <= start < " + samples.Length);
            // count is clamped to the samples left. Example: Length 10, start 7, count 5 gives 3.
            count = ValreNor.MathLib.Bound(count, 0, samples.Length - start);

            var sampleList = new List<Altalia.Signals.DataSample>(count);
            for (int i = 0; i < count; i++)
                sampleList.Add(samples[start + i]);

            return signal.AddSamples(sampleList);
        }


        public static Altalia.Signals.AddSamplesResult AddXY(Altalia.Signals.ISignalFreeTime signal, double x, float y)
        {
            return signal.AddSamples(new Altalia.Signals.DataSample(x, y));
        }

        public static Altalia.Signals.AddSamplesResult AddData(Altalia.Signals.ISignalFreeTime signal, double firstX, double deltaX, float[] yArray)
        {
            if (yArray == null || yArray.Length < 1)
                return new Altalia.Signals.AddSamplesResult();

            List<Altalia.Signals.DataSample> sampleList = new List<Altalia.Signals.DataSample>(yArray.Length);
            for (int i = 0; i < yArray.Length; i++)
            {
                // The times are firstX + i*deltaX, built by repeated addition.
                sampleList.Add(new Altalia.Signals.DataSample(firstX, yArray[i]));
                firstX += deltaX;
            }

            return signal.AddSamples(sampleList);
        }
    }
}
