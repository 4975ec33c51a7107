/*
 * Holds a fixed number of parallel channels, each a free-time signal with its own set of files
 * under the storage directory, all sharing one ID. BaseSignal's Open sets the directory and ID and
 * then calls OpenSignals, which opens each channel from its files or creates it fresh. Close saves
 * or deletes the files and disposes the channels. Reads that go through BaseSignal's data-source
 * members, including PointsCnt and GetSample here, use only the channel chosen by
 * ActiveSignalIndex. Save, Clear, UsedFiles, file deletion and CropAndSave act on every channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeterFramework.Core.Signal
{
    public class MultiSignal : BaseSignal
    {
        /// <summary>
        /// Slots stay null until OpenSignals fills them and become null again after DisposeSignals.
        /// </summary>
        private readonly Altalia.Signals.SignalFreeTime[] _signals;
        private int _activeSignalIdx;

        /// <summary>
        /// A count below 1 throws ArgumentOutOfRangeException. The array length fixes SignalCount
        /// for the object's lifetime.
        /// </summary>
        public MultiSignal(int count)
        {
            if (count < 1)
                throw new ArgumentOutOfRangeException("count");

            _signals = new Altalia.Signals.SignalFreeTime[count];
            _activeSignalIdx = 0;// активный по умолчанию
        }



        /// <summary>
        /// Selects the channel that ActiveSignal returns, and so the one that BaseSignal's table,
        /// graph and point queries read from. The value is stored exactly as given.
        /// </summary>
        public override int ActiveSignalIndex
        {
            get { return _activeSignalIdx; }
            set { _activeSignalIdx = value; }
        }

        /// <summary>
        /// Активный сигнал
        /// </summary>
        public override Altalia.Signals.ISignalFreeTime ActiveSignal { get { return _signals[_activeSignalIdx]; } }

        /// <summary>
        /// Общее число сигналов
        /// </summary>
        public override int SignalCount { get { return _signals.Length; } }
        public override Altalia.Signals.ISignalFreeTime Signal(int idx) { return _signals[idx]; }

        /// <summary>
        /// Признак того что сигнал уже открыт (или создан)
        /// </summary>
        public override bool IsOpened { get { return _signals[0] != null; } }

        //////////////////////////////////////////////////////////////////////////
        // создание/открытие файлов
        //////////////////////////////////////////////////////////////////////////

        void CreateSignal(int i)
        {
            // The channel's file mask, with {0} for the part number, decides which files belong to
            // this channel.
            _signals[i] = Altalia.Signals.SignalFreeTime.CreateNewSignal("Signal", "", FileMask(i), 128 * 1024);
        }

        bool OpenSignal(int i)
        {
            bool wasRestored;
            // Returns the library's wasRestored flag, which OpenSignals ignores.
            _signals[i] = Altalia.Signals.SignalFreeTime.OpenSignal("Signal", "", FileMask(i), true, 128 * 1024, out wasRestored);
            return wasRestored;
        }

        /// <summary>
        /// Создание сигналов и размещение в каталоге
        /// </summary>
        protected override void CreateSignals()
        {
            for (int i = 0; i < _signals.Length; i++)
            {
                CreateSignal(i);
            }
        }

        /// <summary>
        /// Открытие сигналов в каталоге
        /// </summary>
        protected override void OpenSignals()
        {
            for (int i = 0; i < _signals.Length; i++)
            {
                // Only part 0 of the channel is checked. A missing file, or one of 18 bytes or
                // less, is treated as never written, and that channel is created anew while the
                // others may still be opened from disk.
                System.IO.FileInfo fi = new System.IO.FileInfo(GetFileName(i, 0));
                if (!fi.Exists || fi.Length <= 18)// сигнал еще не начат записывать
                {
                    CreateSignal(i);
                    continue;
                }

                // An open failure is reported, the channels already opened are released and the
                // exception is passed on, so no channel is left half open.
                try { OpenSignal(i); }
                catch (Exception e)
                {
                    ValreNor.MessageLib.OutputException(e);
                    DisposeSignals();
                    throw;
                }

            }
        }

        /// <summary>
        /// Принудительный сброс кеша в файл
        /// </summary>
        public override void Save()
        {
            foreach (var sig in _signals)
                sig.Store(false);
        }

        /// <summary>
        /// Удаление сигналов из памяти
        /// </summary>
        protected override void DisposeSignals()
        {
            for (int i = 0; i < _signals.Length; i++)
            {
                if (_signals[i] != null)
                {
                    _signals[i].Dispose();
                    _signals[i] = null;
                }
            }
        }

        /// <summary>
        /// Удаление файлов, которые остались от сигналов (вызывается после Dispose чтобы файлы освободились) 
        /// </summary>
        protected override void DeleteAllSignalFiles()
        {
            // For each channel, deletes parts 0, 1, 2 and so on in order, stopping at the first
            // missing part or after 100 parts.
            for (int i = 0; i < SignalCount; i++)
            {
                for (int FileIdx = 0; FileIdx < 100; FileIdx++)
                {
                    string sFile = GetFileName(i, FileIdx);
                    if (!System.IO.File.Exists(sFile))
                        break;
                    System.IO.File.Delete(sFile);
                }
            }
        }

        private string FileNameMask(int fileIdx)
        {
            // Channel 0 uses the same pattern as FileSignal, e.g. SIG_<ID>__{0}.sig. Channel 2
            // becomes SIG_<ID>_2_{0}.sig, with the channel number written in invariant culture.
            if (fileIdx == 0)
                return "SIG_" + ID.ToString() + "__{0}.sig";
            else
                return "SIG_" + ID.ToString() + "_" + fileIdx.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_{0}.sig";
        }

        private string FileMask(int fileIdx)
        {
            return System.IO.Path.Combine(this.StorageDir, FileNameMask(fileIdx));
        }

        private string GetFileName(int fileIdx, int i)
        {
            return string.Format(FileMask(fileIdx), i);
        }

        /// <summary>
        /// Список файлов, используемых сигналами 
        /// </summary>
        public override IEnumerable<string> UsedFiles
        {
            // The query is lazy: the channels are enumerated only when the result is iterated.
            get { return _signals.SelectMany((sig) => { return sig.UsedFiles; }); }
        }

        public override List<string> CropAndSave(string destDir, double beg, double end)
        {
            // The copy keeps the same channel count and ID, so its files get the same names in
            // destDir.
            MultiSignal dest = new Core.Signal.MultiSignal(this.SignalCount);
            dest.Open(destDir, this.ID);
            dest.SetMinMax(this.MinY, this.MaxY);
            dest.Units = this.Units;
            // Each channel is cropped to [beg, end] by time on its own.
            for (int i = 0; i < this.SignalCount; i++)
                CopySignal(this.Signal(i), dest.Signal(i), beg, end);

            dest.Save();

            // The list is built before Close, which disposes the channels and nulls the slots that
            // the lazy UsedFiles query would read.
            var usedFiles = dest.UsedFiles.ToList();

            dest.Close(false);

            return usedFiles;
        }
        //////////////////////////////////////////////////////////////////////////
        // отдельные методы для IMultiSignal
        //////////////////////////////////////////////////////////////////////////

        public Altalia.Signals.DataSample GetFirstSample()
        {
            return GetSample(0);
        }

        public Altalia.Signals.DataSample GetLastSample()
        {
            // With no points this asks for index -1, which GetSample rejects with
            // IndexOutOfRangeException.
            return GetSample(PointsCnt - 1);
        }

        public Altalia.Signals.DataSample GetSample(long index)
        {
            if (index < 0 || index >= PointsCnt)
                throw new System.IndexOutOfRangeException("An index out of range [0,Signal.PointsCnt]");

            Altalia.Signals.DataSample[] data = new Altalia.Signals.DataSample[1];
            // Reads through the active channel, so index is a position in that channel only.
            if (!this.GetTableData(index, 1, ref data) || data.Length != 1)
                throw new Exception("Read signal data error");

            return data[0];
        }
    }
}
