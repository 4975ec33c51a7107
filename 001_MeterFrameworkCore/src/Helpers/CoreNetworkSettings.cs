/*
 * Two implementations of the network settings for a device. CoreNetworkSettings keeps the address
 * and port in its own fields and raises OnAddressChanged or OnPortChanged.
 * TCPIPCoreNetworkSettings reads and writes them directly on a TCPIPTransport and reports each
 * change to its CoreSource as a SettingsChanged unit change. In both, a setter that receives the
 * value already held returns at once, so a repeated assignment fires nothing.
 */
using System;
using System.Net;
using ValreNor.Transport;

namespace MeterFramework.Core.Helpers
{
	public class CoreNetworkSettings: ICoreNetworkSettings
	{
		#region События изменения свойств

		public event EventHandler OnAddressChanged;
		public event EventHandler OnPortChanged;

		#endregion

		#region Свойства

		// Адрес подключаемого (или подключенного устройства)
		public IPAddress IPAddress
		{
			get { return _ipAddress; }

			set
			{
				// Equals(object, object) also handles a null current or new address, so assigning
				// null twice raises the event only the first time, when the field still holds
				// IPAddress.None.
				if(Equals(IPAddress, value))
					return;

				_ipAddress = value;

				OnAddressChanged?.Invoke(this, EventArgs.Empty); ;
			}
		}

		// Порт подключенного устройства
		public uint Port
		{
			get { return _port; }

			set
			{
				if (Port == value)
					return;

				_port = value;

				OnPortChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		// Состояние подключения
		public bool Connected { get; set; }

		// Если установлено в True, значит, что рассматривается класс только для задания адреса.
		public bool OnlyAddress { get; }

		#endregion

		#region Закрытые поля

		private uint _port;
		private System.Net.IPAddress _ipAddress = IPAddress.None;

		#endregion

		#region Конструктор

		public CoreNetworkSettings(bool onlyAddress)
		{
			OnlyAddress = onlyAddress;
		}

		#endregion
	}

	public class TCPIPCoreNetworkSettings : ICoreNetworkSettings
	{
		private TCPIPTransport _transport;
		private CoreSource _device;

		public TCPIPCoreNetworkSettings(TCPIPTransport transport, CoreSource device)
		{
			// The device is checked before the transport, so when both are null the exception
			// names device.
			if (device == null)
				throw new ArgumentNullException("device");

			if (transport == null)
				throw new ArgumentNullException("transport");

			_transport = transport;
			_device = device;
		}

		// Адрес подключаемого (или подключенного устройства)
		public IPAddress IPAddress
		{
			get { return _transport.IPAddress; }

			set
			{
				if (Equals(IPAddress, value))
					return;

				_transport.IPAddress = value;

				// The change is announced only after the transport holds the new address, so
				// handlers that read IPAddress see the new value.
				_device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			}
		}

		// Порт подключенного устройства
		public uint Port
		{
			get { return _transport.Port; }

			set
			{
				if (Port == value)
					return;

				_transport.Port = value;

				_device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			}
		}

		// Состояние подключения
		public bool Connected { get { return _transport.Connected; } }

		// Если установлено в True, значит, что рассматривается класс только для задания адреса.
		public bool OnlyAddress { get { return false; } }
	}
}
