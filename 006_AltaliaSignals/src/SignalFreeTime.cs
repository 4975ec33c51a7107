using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Altalia.Common;

namespace Altalia.Signals
{
	/// <summary>
	/// Signal whose samples carry their own times (in the order they were measured). The samples are
	/// held in memory for reading and stored in the file string.Format(fileNameMask, 0): an 8-byte
	/// header ("ASFT", format version, record size) followed by one 12-byte record per sample
	/// (double time, float value, little-endian). New samples go to the file once
	/// pointsCntForFirstStore of them are waiting, when AutoSaveInterval has passed, or on
	/// Store/Flush. A measurer may add samples while graphs and tables read on other threads.
	/// </summary>
	public class SignalFreeTime : SignalLocalization, ISignalFreeTime
	{
		private const int HeaderSize = 8;
		private const int RecordSize = sizeof(double) + sizeof(float);
		private const ushort FormatVersion = 1;
		private static readonly byte[] _Magic = { (byte)'A', (byte)'S', (byte)'F', (byte)'T' };

		private readonly ReaderWriterLockSlim _locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private readonly List<DataSample> _samples = new List<DataSample>();
		// Bounds of the samples as stored (no transform, no time offset); NaN until the first value.
		private RectD _dataRect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN);
		private readonly string _fileNameMask;
		private readonly int _pointsCntForStore;
		// Samples [0, _storedCnt) are in the file; _fileValid false means it must be written anew.
		private long _storedCnt;
		private bool _fileValid;
		private DateTime _lastStore = DateTime.Now;
		private bool _readOnly;
		private bool _disposed;
		private bool _fileWriteFault;
		private double _sensorMin = double.NaN;
		private double _sensorMax = double.NaN;
		private double _xAxisAdditionalOffset;
		private LinearTransform _transform = new LinearTransform();

		protected SignalFreeTime(string name, string group, string fileNameMask, int pointsCntForFirstStore)
		{
			Name = name;
			Group = group;
			_fileNameMask = fileNameMask ?? "";
			_pointsCntForStore = Math.Max(1, pointsCntForFirstStore);
		}

		#region Create and open

		/// <summary>
		/// A new empty signal; its file is created (with the header only) at once.
		/// </summary>
		public static SignalFreeTime CreateNewSignal(string name, string group, string fileNameMask, int pointsCntForFirstStore)
		{
			SignalFreeTime to = new SignalFreeTime(name, group, fileNameMask, pointsCntForFirstStore);
			to._WritePending();
			return to;
		}

		/// <summary>
		/// Reads the samples stored under fileNameMask. A file cut short or damaged after its header
		/// (a measurement that was not closed) is brought back to its last whole sample when
		/// allowTestResume is set, and signalAutomaticallyRestored tells so; otherwise it fails.
		/// </summary>
		public static SignalFreeTime OpenSignal(string name, string group, string fileNameMask, bool allowTestResume, int pointsCntForFirstStore, out bool signalAutomaticallyRestored)
		{
			SignalFreeTime to = new SignalFreeTime(name, group, fileNameMask, pointsCntForFirstStore);
			bool damaged;
			List<DataSample> samples = _ReadFile(to._FileName(), null, out damaged);
			if (damaged && !allowTestResume)
				throw new FileLoadException(string.Format(FileMapperCache.localiz_Err_LoadSignalFail.GetTranslation(), to.Name));

			foreach (DataSample s in samples)
				to._Append(s);
			to._storedCnt = to._samples.Count;
			to._fileValid = !damaged;
			// The damaged tail is cut off in the file too.
			if (damaged)
				to._WritePending();
			signalAutomaticallyRestored = damaged;
			return to;
		}

		private string _FileName()
		{
			return string.Format(_fileNameMask, 0);
		}

		#endregion

		#region File format

		private static void _WriteHeader(BinaryWriter bw)
		{
			bw.Write(_Magic);
			bw.Write(FormatVersion);
			bw.Write((ushort)RecordSize);
		}

		private static void _WriteSamples(BinaryWriter bw, List<DataSample> samples, int from)
		{
			for (int i = from; i < samples.Count; i++)
			{
				bw.Write(samples[i].Time);
				bw.Write(samples[i].Value);
			}
		}

		/// <summary>
		/// The whole samples of a file, up to the first incomplete record or record with an invalid
		/// or earlier time (damaged is then true). A file that is not of this format throws.
		/// </summary>
		private static List<DataSample> _ReadFile(string fileName, OnRestoreProgressUpdate restoreProgressUpdate, out bool damaged)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (BinaryReader br = new BinaryReader(new BufferedStream(fs, 0x10000)))
			{
				byte[] magic = br.ReadBytes(_Magic.Length);
				if (fs.Length < HeaderSize || magic[0] != _Magic[0] || magic[1] != _Magic[1] || magic[2] != _Magic[2] || magic[3] != _Magic[3]
					|| br.ReadUInt16() != FormatVersion || br.ReadUInt16() != RecordSize)
					throw new FileLoadException(string.Format(localiz_RstrErr_HeaderDamaged.GetTranslation(), fileName));

				long cnt = (fs.Length - HeaderSize) / RecordSize;
				damaged = (fs.Length - HeaderSize) % RecordSize != 0;
				List<DataSample> to = new List<DataSample>((int)cnt);
				double lastTime = double.NegativeInfinity;
				for (long i = 0; i < cnt; i++)
				{
					DataSample s = new DataSample(br.ReadDouble(), br.ReadSingle());
					if (!Check.Valid(s.Time) || s.Time < lastTime)
					{
						damaged = true;
						break;
					}
					lastTime = s.Time;
					to.Add(s);
					// Progress in bytes read, about every 2 MB.
					if (restoreProgressUpdate != null && (i + 1) % 0x28000 == 0)
						restoreProgressUpdate(HeaderSize + (i + 1) * RecordSize);
				}
				return to;
			}
		}

		/// <summary>
		/// Writes the samples not yet in the file (all of them, with the header, when the file must be
		/// written anew). Called under the write lock; false on a file error.
		/// </summary>
		private bool _WritePending()
		{
			if (IsMemoryBased)
				return true;
			try
			{
				using (FileStream fs = new FileStream(_FileName(), _fileValid ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.Read))
				using (BinaryWriter bw = new BinaryWriter(new BufferedStream(fs, 0x10000)))
				{
					if (!_fileValid || fs.Length < HeaderSize + _storedCnt * RecordSize)
					{
						fs.SetLength(0);
						_storedCnt = 0;
						_WriteHeader(bw);
					}
					else
						fs.Position = HeaderSize + _storedCnt * RecordSize;
					_WriteSamples(bw, _samples, (int)_storedCnt);
					bw.Flush();
					fs.SetLength(fs.Position);
				}
				_storedCnt = _samples.Count;
				_fileValid = true;
				_lastStore = DateTime.Now;
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes under the write lock; the caller raises the events that the returned state asks for
		/// once the lock is released.
		/// </summary>
		private bool _Store(out bool writeFault, out bool writeRestored, out double pageStoredTime)
		{
			long before = _storedCnt;
			bool to = _WritePending();
			writeFault = !to && !_fileWriteFault;
			writeRestored = to && _fileWriteFault;
			_fileWriteFault = !to;
			pageStoredTime = (to && _storedCnt > before) ? _samples[_samples.Count - 1].Time + _xAxisAdditionalOffset : double.NaN;
			return to;
		}

		private void _RaiseStoreEvents(bool writeFault, bool writeRestored, double pageStoredTime)
		{
			if (writeFault && OnFileWriteFault != null)
				OnFileWriteFault(this);
			if (writeRestored && OnFileWriteRestored != null)
				OnFileWriteRestored(this);
			if (!double.IsNaN(pageStoredTime) && OnPageStored != null)
				OnPageStored(this, pageStoredTime);
		}

		#endregion

		#region Adding and clearing

		/// <summary>
		/// Keeps the samples in time order: one with an invalid time or earlier than the last one is
		/// left out, and so is a discontinuity while the signal is empty.
		/// </summary>
		private bool _Append(DataSample s)
		{
			if (!Check.Valid(s.Time))
				return false;
			if (_samples.Count == 0)
			{
				if (s.IsDiscontinuity)
					return false;
			}
			else if (s.Time < _samples[_samples.Count - 1].Time)
				return false;
			_samples.Add(s);
			_dataRect.Union(s.Time, s.IsDiscontinuity ? double.NaN : s.Value);
			return true;
		}

		public AddSamplesResult AddSamples(DataSample sample)
		{
			List<DataSample> sl = new List<DataSample>(1);
			sl.Add(sample);
			return AddSamples(sl);
		}

		public AddSamplesResult AddSamples(List<DataSample> samples)
		{
			AddSamplesResult to = new AddSamplesResult();
			bool writeFault = false, writeRestored = false;
			double pageStoredTime = double.NaN;
			using (new SetLockRW(_locker, SetLockRW.Access.Write))
			{
				if (_disposed || _readOnly)
					return to;
				foreach (DataSample s in samples)
				{
					if (_Append(s))
						to.SamplesAdded++;
				}
				if (_samples.Count - _storedCnt >= _pointsCntForStore
					|| (AutoSaveInterval > TimeSpan.Zero && _samples.Count > _storedCnt && DateTime.Now - _lastStore >= AutoSaveInterval))
					_Store(out writeFault, out writeRestored, out pageStoredTime);
			}
			if (to.SamplesAdded > 0)
				_RaiseDataChanged();
			_RaiseStoreEvents(writeFault, writeRestored, pageStoredTime);
			return to;
		}

		public bool Clear()
		{
			return Clear(true);
		}

		public bool Clear(double sensorMin, double sensorMax)
		{
			return Clear(sensorMin, sensorMax, true);
		}

		public bool Clear(bool bSendDataChanged)
		{
			return Clear(_sensorMin, _sensorMax, bSendDataChanged);
		}

		/// <summary>
		/// Drops every sample; the file is written anew at the next store.
		/// </summary>
		public bool Clear(double sensorMin, double sensorMax, bool notifyDataChanged)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Write))
			{
				if (_disposed || _readOnly)
					return false;
				_samples.Clear();
				_dataRect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN);
				_storedCnt = 0;
				_fileValid = false;
				_sensorMin = sensorMin;
				_sensorMax = sensorMax;
			}
			if (notifyDataChanged)
				_RaiseDataChanged();
			return true;
		}

		public bool TryGetLastSample(out DataSample sample)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				if (_samples.Count == 0)
				{
					sample = DataSample.Discontinuity;
					return false;
				}
				sample = _Shown(_samples[_samples.Count - 1]);
				return true;
			}
		}

		#endregion

		#region Store, export, import

		/// <summary>
		/// Writes every sample to the file (which then exists even for an empty signal); with
		/// setReadonly no more samples are taken.
		/// </summary>
		public bool Store(bool setReadonly)
		{
			bool to, writeFault, writeRestored;
			double pageStoredTime;
			using (new SetLockRW(_locker, SetLockRW.Access.Write))
			{
				if (_disposed)
					return false;
				to = _Store(out writeFault, out writeRestored, out pageStoredTime);
				if (setReadonly)
					_readOnly = true;
			}
			_RaiseStoreEvents(writeFault, writeRestored, pageStoredTime);
			return to;
		}

		public bool Flush()
		{
			return Store(false);
		}

		public bool ExportToFile(string fileNameMask)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				try
				{
					using (BinaryWriter bw = new BinaryWriter(new BufferedStream(new FileStream(string.Format(fileNameMask, 0), FileMode.Create, FileAccess.Write), 0x10000)))
					{
						_WriteHeader(bw);
						_WriteSamples(bw, _samples, 0);
					}
					return true;
				}
				catch (IOException)
				{
					return false;
				}
				catch (UnauthorizedAccessException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Only into an empty signal.
		/// </summary>
		public AddSamplesResult ImportFromFile(string sourcePathAndFileMask, bool allowEmptyFile, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine)
		{
			if (PointsCnt > 0)
			{
				logLine = localiz_RstrErr_InvalidDestSignal.GetTranslation();
				throw new Exception(logLine);
			}
			AddSamplesResult to = AppendFromFile(sourcePathAndFileMask, restoreProgressUpdate, out logLine);
			if (to.SamplesAdded == 0 && !allowEmptyFile)
				throw new Exception(localiz_RstrErr_EmptySignalFile.GetTranslation());
			return to;
		}

		/// <summary>
		/// Adds the samples of another file of this format; logLine tells of a damaged file and of
		/// samples that could not be taken.
		/// </summary>
		public AddSamplesResult AppendFromFile(string sourcePathAndFileMask, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine)
		{
			bool damaged;
			List<DataSample> samples = _ReadFile(string.Format(sourcePathAndFileMask, 0), restoreProgressUpdate, out damaged);
			AddSamplesResult to = AddSamples(samples);
			logLine = "";
			if (damaged || to.SamplesAdded != samples.Count)
			{
				logLine = string.Format(localiz_RstrInf_SignalRestored.GetTranslation(), Name);
				if (to.SamplesAdded != samples.Count)
					logLine += "(" + string.Format(localiz_RstrInf_NotRestorablePointsInfo.GetTranslation(), samples.Count - to.SamplesAdded) + ")";
			}
			return to;
		}

		public event SignalEventDelegate OnFileReadFault;
		public event FileWriteFaultDelegate OnFileWriteFault;
		public event SignalEventDelegate OnFileWriteRestored;
		public event PageStoredDelegate OnPageStored;

		/// <summary>
		/// Samples are read from memory, so reading never fails once the signal is open.
		/// </summary>
		public bool IsFileReadFault
		{
			get { return false; }
		}

		public bool IsWriteLocked()
		{
			return _readOnly;
		}

		#endregion

		#region Properties

		public SignalType Type
		{
			get { return IsMemoryBased ? SignalType.FreeTimeSingleValue | SignalType.Memory : SignalType.FreeTimeSingleValue; }
		}

		public object Tag { get; set; }

		public TimeSpan AutoSaveInterval { get; set; }

		public string Name { get; set; }

		public string Group { get; set; }

		public string FullName
		{
			get { return Group + Name; }
		}

		public string FilePathMask
		{
			get { return _fileNameMask; }
		}

		public bool IsMemoryBased
		{
			get { return _fileNameMask.Length == 0; }
		}

		public List<string> UsedFiles
		{
			get
			{
				List<string> to = new List<string>(1);
				if (!IsMemoryBased)
					to.Add(_FileName());
				return to;
			}
		}

		public LinearTransform Transform
		{
			get { return _transform; }
			set { _transform = value ?? new LinearTransform(); }
		}

		/// <summary>
		/// Bounds of the stored samples (no transform, no time offset); zero while empty.
		/// </summary>
		public RectD DataRect
		{
			get
			{
				using (new SetLockRW(_locker, SetLockRW.Access.Read))
					return _samples.Count == 0 ? new RectD(0, 0, 0, 0) : new RectD(_dataRect);
			}
		}

		public double SensorMin
		{
			get { return _sensorMin; }
		}

		public double SensorMax
		{
			get { return _sensorMax; }
		}

		/// <summary>
		/// Added to the time of every sample read (table rows, graph, range, search by time).
		/// </summary>
		public double XAxisAdditionalOffset
		{
			get { return _xAxisAdditionalOffset; }
			set { _xAxisAdditionalOffset = value; }
		}

		#endregion

		#region IDataSource

		public event SignalAbstractEventDelegate OnDataChanged;

		private void _RaiseDataChanged()
		{
			SignalAbstractEventDelegate handler = OnDataChanged;
			if (handler != null)
				handler();
		}

		/// <summary>
		/// A sample as readers see it: shifted by the time offset, value transformed.
		/// </summary>
		private DataSample _Shown(DataSample s)
		{
			s.Time += _xAxisAdditionalOffset;
			if (!_transform.IsEmpty())
				s.Value = _transform.ValueTransform(s.Value);
			return s;
		}

		public long PointsCnt
		{
			get
			{
				using (new SetLockRW(_locker, SetLockRW.Access.Read))
					return _samples.Count;
			}
		}

		/// <summary>
		/// Index of the first sample at or after x (stored time), PointsCnt when there is none.
		/// </summary>
		private int _FindIndex(double x)
		{
			int i = _samples.BinarySearch(new DataSample(x, 0), DataSample.TimeCompare);
			if (i < 0)
				return ~i;
			// Equal times may stand side by side; the first of them is meant.
			while (i > 0 && _samples[i - 1].Time == x)
				i--;
			return i;
		}

		public long FindPointByX(double x)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
				return _FindIndex(x - _xAxisAdditionalOffset);
		}

		/// <summary>
		/// An index past either end gives the time of the nearest sample; NaN while empty.
		/// </summary>
		public double GetPointTime(long nIndex, bool assumeOptimizedLockCall)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				if (_samples.Count == 0)
					return double.NaN;
				nIndex = Math.Max(0, Math.Min(nIndex, _samples.Count - 1));
				return _samples[(int)nIndex].Time + _xAxisAdditionalOffset;
			}
		}

		public string GetPointAdditionalInfo(long nIndex)
		{
			return string.Empty;
		}

		/// <summary>
		/// Up to count rows from index on; past the end the array comes back empty (still true).
		/// </summary>
		public bool GetTableData(long index, int count, ref DataSample[] data)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				if (index < 0 || index > _samples.Count)
					count = 0;
				else
					count = (int)Math.Max(0, Math.Min(count, _samples.Count - index));
				if (data == null || data.Length != count)
					Array.Resize(ref data, count);
				for (int i = 0; i < count; i++)
					data[i] = _Shown(_samples[(int)index + i]);
				return true;
			}
		}

		public void GetDataRange(out RectD dataRange, out RectD sensorRange)
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				bool sensorValid = Check.Valid(_sensorMin) && Check.Valid(_sensorMax);
				if (_samples.Count == 0)
				{
					dataRange = null;
					sensorRange = sensorValid ? new RectD(0, 0, _sensorMin, _sensorMax) : null;
				}
				else
				{
					dataRange = new RectD(_dataRect);
					dataRange.Offset(_xAxisAdditionalOffset, 0);
					sensorRange = new RectD(dataRange.Left, dataRange.Right,
						sensorValid ? _sensorMin : dataRange.Bottom, sensorValid ? _sensorMax : dataRange.Top);
				}
				if (!_transform.IsEmpty())
				{
					if (dataRange != null)
						_transform.RectTransform(ref dataRange);
					if (sensorRange != null)
						_transform.RectTransform(ref sensorRange);
				}
			}
		}

		/// <summary>
		/// One entry per pixel column of xAxis that holds samples: the lowest and highest sample of
		/// the column (DataRange), a gap entry for a discontinuity, and the nearest sample on each side
		/// of the view so the line runs in from the edges. False (and no data) when aborted.
		/// </summary>
		public bool GetGraphData(IAxis xAxis, ref GraphSample[] data, AbortFlag asyncAbort)
		{
			List<GraphSample> result = new List<GraphSample>();
			bool to = true;
			using (new SetLockRW(_locker, SetLockRW.Access.Read))
			{
				if (!_disposed && !xAxis.Disposed && xAxis.Length > 0 && xAxis.MaxValue != xAxis.MinValue && _samples.Count > 0)
				{
					double offset = _xAxisAdditionalOffset;
					int i = _FindIndex(xAxis.MinValue - offset);
					if (i > 0 && !_samples[i - 1].IsDiscontinuity)
						result.Add(_EdgeSample(xAxis, _samples[i - 1], offset));

					DataRange column = DataRange.CreateNaN();
					int columnX = 0;
					bool hasColumn = false;
					for (; i < _samples.Count; i++)
					{
						if (asyncAbort != null && asyncAbort.Aborted)
						{
							to = false;
							break;
						}
						DataSample s = _samples[i];
						s.Time += offset;
						int x = (int)Math.Floor(xAxis.ValueToScreen(s.Time));
						if (x >= xAxis.Length)
							break;
						if (hasColumn && (x != columnX || s.IsDiscontinuity))
						{
							result.Add(column.CreateGraphSample(columnX));
							hasColumn = false;
						}
						if (s.IsDiscontinuity)
							result.Add(GraphSample.Discontinuity(x));
						else if (!hasColumn)
						{
							column = new DataRange(s);
							columnX = x;
							hasColumn = true;
						}
						else
							column.Union(ref s);
					}
					if (hasColumn)
						result.Add(column.CreateGraphSample(columnX));
					if (to && i > 0 && i < _samples.Count && !_samples[i - 1].IsDiscontinuity && !_samples[i].IsDiscontinuity)
						result.Add(_EdgeSample(xAxis, _samples[i], offset));
				}
				if (to)
				{
					Array.Resize(ref data, result.Count);
					result.CopyTo(data);
					_transform.ListTransform(data);
				}
			}
			if (!to)
				Array.Resize(ref data, 0);
			return to;
		}

		private static GraphSample _EdgeSample(IAxis xAxis, DataSample s, double offset)
		{
			double t = s.Time + offset;
			return new GraphSample((int)Math.Floor(xAxis.ValueToScreenSaturated(t)), new PointD(t, s.Value));
		}

		#endregion

		/// <summary>
		/// Frees the samples; those not stored before are not written (Store first to keep them).
		/// </summary>
		public void Dispose()
		{
			using (new SetLockRW(_locker, SetLockRW.Access.Write))
			{
				_disposed = true;
				_samples.Clear();
			}
		}
	}
}
