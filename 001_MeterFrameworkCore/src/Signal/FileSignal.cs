using System;
using System.Collections.Generic;
using System.Linq;

namespace MeterFramework.Core.Signal
{
    public class FileSignal : BaseSignal
    {
        private Altalia.Signals.SignalFreeTime _signal;

        /// <summary>
        /// Активный сигнал
        /// </summary>
        public override Altalia.Signals.ISignalFreeTime ActiveSignal { get { return _signal; } }

        /// <summary>
        /// Общее число сигналов
        /// </summary>
        public override int SignalCount { get { return 1; } }
        public override Altalia.Signals.ISignalFreeTime Signal(int idx) { return _signal; }

        /// <summary>
        /// Признак того что сигнал уже открыт (или создан)
        /// </summary>
        public override bool IsOpened { get {return _signal != null; } }

        /// <summary>
        /// Создание сигналов и размещение в каталоге
        /// </summary>
        protected override void CreateSignals()
        {
            _signal = Altalia.Signals.SignalFreeTime.CreateNewSignal("Signal", "", FileMask, 128 * 1024);
        }

        /// <summary>
        /// Открытие сигналов в каталоге
        /// </summary>
        protected override void OpenSignals()
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(GetBaseFileName());
            // A missing file, or one of 18 bytes or less, counts as not yet written, and a new
            // signal is created.
            if (!fi.Exists || fi.Length <= 18)// сигнал еще не начат записывать
            {
                CreateSignals();
                return;
            }

            // An open failure is only reported, so _signal may stay null and IsOpened is false.
            try
            {
                bool wasRestored;
                _signal = Altalia.Signals.SignalFreeTime.OpenSignal("Signal", "", FileMask, true, 128 * 1024, out wasRestored);
            }
            catch (Exception e)
            {
                ValreNor.MessageLib.OutputException(e);
            }
        }

        /// <summary>
        /// Принудительный сброс кеша в файл
        /// </summary>
        public override void Save()
        {
            _signal.Store(false);
        }

        /// <summary>
        /// Удаление сигналов из памяти
        /// </summary>
        protected override void DisposeSignals()
        {
            if (_signal == null)
                return;

            _signal.Dispose();
            _signal = null;
        }

        /// <summary>
        /// Удаление файлов, которые остались от сигналов (вызывается после Dispose чтобы файлы освободились) 
        /// </summary>
        protected override void DeleteAllSignalFiles()
        {
            for (int FileIdx = 0; FileIdx < 100; FileIdx++)
            {
                string sFile = GetFileName(FileIdx);
                if (!System.IO.File.Exists(sFile))
                    break;
                System.IO.File.Delete(sFile);
            }
        }



        public string FileNameMask
        {
            get { return "SIG_" + ID.ToString() + "__{0}.sig"; }
        }

        public string FileMask
        {
            get { return System.IO.Path.Combine(this.StorageDir, FileNameMask); }
        }

        protected string GetFileName(int i)
        {
            return string.Format(FileMask, i);
        }
        protected string GetBaseFileName()
        {
            return GetFileName(0);
        }

        /// <summary>
        /// Список файлов, используемых сигналами 
        /// </summary>
        public override IEnumerable<string> UsedFiles
        {
            get { return _signal.UsedFiles; }
        }

        public override List<string> CropAndSave(string destDir, double beg, double end)
        {
            FileSignal dest = new FileSignal();
            // Same ID: destDir must differ from StorageDir.
            dest.Open(destDir, this.ID);
            dest.SetMinMax(this.MinY, this.MaxY);
            dest.Units = this.Units;
            
            // Copies this object itself, which goes through the active signal.
            CopySignal(this, dest.ActiveSignal, beg, end);

            dest.Save();

            var usedFiles = dest.UsedFiles.ToList();

            dest.Close(false);

            return usedFiles;
        }

    }
}
