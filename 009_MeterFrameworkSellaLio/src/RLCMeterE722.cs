using System;
using System.Threading;

using ValreNor;
using ValreNor.Transport;

using MeterFramework.Core.Devices;

namespace MeterFramework.SellaLio
{
	public class RLCMeterE722 : DisposableClass, IMeterDevice, ICapturedDevice
	{
		#region private датчики
		// транслятор
		ITransport _Transport;

		// поток
		CyclicThread _Thread;
		#endregion

		#region private режим
		// режим
		EnumWorkMode _Mode;

		// время
		double _t;
		double _t_real;
		#endregion

		#region private фиксация
		// признак фиксации
		bool _IsCaptured;

		// дескриптор
		DataDescriptor _DataDescriptor;
		#endregion

		#region private назначения
		// интервал съема данных
		BufferedValue<double> _SamplingTime = new BufferedValue<double>(2.0);

		// объем данных
		BufferedValue<int> _DataSize = new BufferedValue<int>(1);
		#endregion

		#region private данные
		// кэш
		protected QueueCache<RLCMeterE722Reply> _Cache = new QueueCache<RLCMeterE722Reply>();

		// время
		DateTime _InitTime = DateTime.Now;
		DateTime _StartTime = DateTime.Now;
		#endregion

		#region private переменные
		// буфер чтения
		byte[] _ReadBuffer = new byte[0x27];
		byte[] _ReadCMD = new byte[] { 78 };
		// режим фиксации
		volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;

		// считанные данные
		RLCMeterE722Reply[] _DataBuffer = new RLCMeterE722Reply[0];
		#endregion


		#region public
		public RLCMeterE722(ITransport transport)
		{
			if (transport == null)
				throw new ArgumentNullException("transport");

			_Transport = transport;

			// Polling runs on this cyclic thread, which only starts working once Start calls
			// Resume.
			_Thread = new CyclicThread("P141RLCMeter");
			_Thread.CyclicProc = Run;
		}

		protected override void Dispose(bool disposing)
		{
			((DisposableClass)_Thread).Dispose();
			_Thread = null;

			base.Dispose(disposing);
		}
		#endregion

		#region реализация IMeterDevice
		public ITransport Transport { get { return _Transport; } set { _Transport = value; } }

		public double SamplingTime { get { return _SamplingTime.Public; } set { _SamplingTime.Public = value; } }

		public int DataSize { get { return _DataSize.Public; } set { _DataSize.Public = value; } }
		#endregion

		#region поток
		public Guid ID { get; protected set; }

		// поток чтения
		void Run()
		{
			// With the cache full the thread suspends itself. Polling resumes only after Start
			// calls Resume.
			if (_Cache.IsFull)
			{
				_Thread.Suspend(false);
				return;
			}

			DateTime _time = DateTime.Now;
			_t_real = (_time - _StartTime).TotalSeconds;

			// Nothing is sent until the elapsed time since Start reaches the next scheduled sample
			// time.
			if (_t > _t_real) // в случае, если еще не пертвечен промежуток съема
			{
				// характеризует общую грануляцию патока
				Thread.Sleep(10);
				return;
			}
			
			// считываем данные
			this.Transport.Send(_ReadCMD, 0, 1);
			// Gives the meter time to answer before the fixed-length read. Each poll therefore
			// takes at least this long, so a sampling interval shorter than it cannot be kept.
			Thread.Sleep(300);
			this.Transport.Read(_ReadBuffer, 0, _ReadBuffer.Length);

			RLCMeterE722Reply reply = new RLCMeterE722Reply();
			reply.Parse(_ReadBuffer);

			lock (_Cache)
			{

				// кэшируем данные
				_Cache.Enqueue(reply);
			}
			// учитываем проскоки
			_t += _SamplingTime.Protected;
		}

		public bool IsCaptured
		{
			get { return _IsCaptured; }
		}

		public bool IsConnected
		{
			get { return Transport.Connected; }
		}

		public bool IsReady
		{
			get { return (IsConnected && IsCaptured); }
		}

		public void Refresh()
		{
			// Нет комманд обновления прибора
		}
		#endregion

		#region реализация ICapturedDevice
		/// <summary>
		/// Capture mode is fixed at Continuous, and the setter ignores any value.
		/// </summary>
		public EnumCaptureMode CaptureMode { get { return _CaptureMode; } set { /* нельзя установить */ } }

		/// <summary>
		/// The channel is opened before the device is marked captured, so IsReady never reports
		/// true with a closed transport.
		/// </summary>
		public void Capture()
		{
			// открываем канал
			_Transport.Connect();

			// отмечаем состояние записи
			_IsCaptured = true;
		}

		/// <summary>
		/// The device is marked released before the channel is closed, which is the reverse order
		/// of Capture.
		/// </summary>
		public void Release()
		{
			// отмечаем состояние записи
			_IsCaptured = false;

			// закрываем канал
			_Transport.Disconnect();
		}
		#endregion

		#region реализация IWorkable
		public bool IsModeSupported(EnumWorkMode mode)
		{
			return true;
		}

		public void Init(EnumWorkMode mode)
		{
			_Mode = mode;

			if (!IsModeSupported(_Mode))
				throw new InvalidOperationException(string.Format("Режим работы {0} не поддерживается", _Mode));

			// инициализируем дескриптор
			_DataDescriptor = new DataDescriptor();

			// инициализируем время
			_InitTime = DateTime.Now;
		}

		public void ApplySettings()
		{
			// для возможности проверки IsChanged
			_SamplingTime.Synchronize();
			_DataSize.Synchronize();

			// копируем новые настройки в дескриптор
			_DataDescriptor.SamplingTime = _SamplingTime.Protected;
			// Init must run before this call, because the descriptor is created there.
			_DataDescriptor.DataSize = _DataSize.Protected;
		}

		public void Start()
		{
			//обнуляем время
			_t = 0.0;
			_t_real = 0.0;

			// очищаем кэш
			_Cache.Clear();

			// In Oscillograph mode the cache holds exactly one frame of DataSize readings. Other modes
			// buffer up to 10000 readings for streaming.
			if (_Mode == EnumWorkMode.Oscillograph)
				_Cache.Size = _DataSize.Protected;
			else
				_Cache.Size = 10000;

			// запоминаем момент времени
			_StartTime = DateTime.Now;

			// запускаем поток
			_Thread.Resume();
		}

		public void Finish()
		{
			// приостанавливаем поток
			_Thread.Suspend(false);
		}
		#endregion

		#region реализация IMeterDevice
		public bool DataIsReady { get { return _Cache.Count >= _DataSize.Protected; } }

		public bool SettingsIsChanged { get { return (_SamplingTime.Changed || _DataSize.Changed); } }

		public IDataDescriptor GetFrameDataInfo()
		{
			_DataDescriptor.DataIsReady = _Cache.IsFull;

			// время начала пакета
			_DataDescriptor.Time = unchecked((ulong)(_StartTime.Ticks - _InitTime.Ticks) * 1000);

			// возвращаем дескриптор
			return _DataDescriptor;
		}

		public void ReadFrameData(IDataDescriptor descriptor, out object buffer)
		{
			// заполняем буфер данными
			Array.Resize(ref _DataBuffer, descriptor.DataSize);
			// Items are taken by cyclic index, and nothing is dequeued here, so repeated frame
			// reads see the same cache.
			for (int i = 0; i < descriptor.DataSize; i++)
				_DataBuffer[i] = _Cache.GetByCyclic(i);

			// возвращаем буфер
			buffer = _DataBuffer;
		}

		public IDataDescriptor GetMeterDataInfo()
		{
			lock (_Cache)
			{
				_DataDescriptor.DataIsReady = (_Cache.Count > 0);

				// время начала
				_DataDescriptor.Time = unchecked((ulong)(_StartTime.Ticks - _InitTime.Ticks) * 1000) + unchecked((ulong)(_Cache.HeadLinear * _DataDescriptor.SamplingTime * 1e+10));

				// размер даннных
				_DataDescriptor.DataSize = _Cache.Count;
			}

			// возвращаем дескриптор
			return _DataDescriptor;
		}

		public void ReadMeterData(IDataDescriptor descriptor, out object buffer)
		{
			// заполняем буфер данными
			Array.Resize(ref _DataBuffer, descriptor.DataSize);
			// Readings are copied before the lock is taken. The dequeue then removes exactly
			// DataSize items from the head.
			for (int i = 0; i < descriptor.DataSize; i++)
				_DataBuffer[i] = _Cache[i];

			// удаляем данные из кэша
			lock (_Cache)
			{
				_Cache.Dequeue(descriptor.DataSize);
			}

			// возвращаем буфер
			buffer = _DataBuffer;
		}
		#endregion
	}
}
