/*
 * Records measurement data to a file on a background thread and lets callers read the file back
 * while it grows. StartMeasurement creates a fresh FileWrapper on the helper's file name and
 * starts a thread. That thread calls the helper's Measurement step repeatedly until
 * StopMeasurement clears isStarted, finishing the current step first. FileWrapper puts every seek
 * and its following write or read under one lock, so appends at the end and reads at arbitrary
 * offsets do not disturb each other's position.
 */
using System;
using System.IO;
using System.Threading;

namespace MeterFramework.Core.Devices
{
    public class MeasureInFile : IDisposable
    {
        private bool                 isStarted;
        private Thread              _measurementThread;
        private IMeasureInFileHelper _helper;
        private FileWrapper          _fileWrapper;
        private ThreadStart          _threadStart;

        public MeasureInFile(IMeasureInFileHelper helper)
        {
            _threadStart        = new ThreadStart(TreadAction);
            _helper             = helper;
        }

        public void StartMeasurement()
        {
            isStarted = true;

            if (_measurementThread != null && _measurementThread.IsAlive)
            {
                _measurementThread.Abort();
            }
            
            _measurementThread  = new Thread(_threadStart);

            // The previous file is closed before the same name is opened again with
            // FileMode.Create, which truncates it.
            if (_fileWrapper != null)
            {
                _fileWrapper.Dispose();
            }

            _fileWrapper        = new FileWrapper(_helper.GetRawDataFileName());

            _measurementThread.Start();
        }

        public void StopMeasurement()
        {
            isStarted = false;
        }

        /// <summary>
        /// Throws if neither StartMeasurement nor temp has opened a file yet.
        /// </summary>
        public byte[] ReadFile(int dataLenght, long startPosition)
        {
            if (_fileWrapper == null)
            {
                throw new NullReferenceException("Trying read file but stream was undefined");
            }

            return _fileWrapper.Read(dataLenght, startPosition);
        }

        /// <summary>
        /// Opens the existing file named by the helper without truncating it and returns its length
        /// in bytes.
        /// </summary>
        public long temp()
        {
            _fileWrapper    = new FileWrapper(_helper.GetRawDataFileName(), FileMode.Open);

            return _fileWrapper.readAllFile();
        }

        /// <summary>
        /// Each pass runs one full helper step, so a stop takes effect only after the current
        /// Measurement call returns.
        /// </summary>
        private void TreadAction()
        {
            while (isStarted)
            { 
                _helper.Measurement(_fileWrapper);
            }
        }

        public void Dispose()
        {
            if (_fileWrapper != null)
            {
                _fileWrapper.Dispose();
            }
        }
    }

    public class FileWrapper : IDisposable
    {
        private FileStream  _stream;
        private object      _locker = new object();

        public FileWrapper(string fileName)
        {
            // FileMode.Create creates or truncates the file, and FileShare.ReadWrite lets other
            // handles open it while it is being written.
            _stream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public FileWrapper(string fileName, FileMode fileMode)
        {
            _stream = File.Open(fileName, fileMode, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        /// <summary>
        /// Seeking to the end inside the lock makes every append land after existing data even if a
        /// Read moved the position; appending 4 bytes to a 10-byte file writes offsets 10 to 13.
        /// Flush pushes the bytes out so other handles see them.
        /// </summary>
        public void AppendToFile(byte[] data, int dataLenght)
        {
            lock (_locker)
            {
                _stream.Seek(0, SeekOrigin.End);
                _stream.Write(data, 0, dataLenght);
                _stream.Flush();
            }
        }

        public long readAllFile()
        {
            return _stream.Length;
        }

        /// <summary>
        /// The count returned by the stream's Read is not checked, so bytes past the end of the
        /// file stay zero in the returned array.
        /// </summary>
        public byte[] Read(int dataLenght, long startPosition)
        {
            byte[] data = new byte[dataLenght];

            lock (_locker)
            {
                _stream.Seek(startPosition, SeekOrigin.Begin);
                _stream.Read(data, 0, dataLenght);
            }

            return data;
        }

        public void Dispose()
        {
            _stream.Close();
        }
    }
}
