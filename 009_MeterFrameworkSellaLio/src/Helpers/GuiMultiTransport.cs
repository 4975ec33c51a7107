using System;
using System.Collections.Generic;
using System.ComponentModel;

using ValreNor.Transport;

using MeterFramework.SellaLio.Transport;
using MeterFramework.Gui.Localization;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.SellaLio.Helpers
{
    /// <summary>
    /// Класс для представления настроек Настроек транспорта в UI
    /// </summary>
    [LocalizationResource(typeof(StrResources))]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider)), TypeConverter(typeof(ExpandableObjectConverter))]
    public class GuiMultiTransport
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public GuiMultiTransport(FusedCoreSettings settings)
        {
            // Settings are not copied: every property below reads and writes through to this
            // FusedCoreSettings object.
            _settings = settings;
            // The network wrapper is built once here, so the NetworkSettings getter always returns
            // the same instance.
            _NetworkSettings = new GuiNetworkSettings(settings.NetworkSettings);
        }


        /// <summary>
        /// Типы интерфейсов
        /// </summary>
        [Localizable(true)]
        [TypeConverter(typeof(SeveralEnumConverter))]
        public TypeProtocol TypeProtocol
        {
            get { return _settings.TypeProtocol; }
            set { _settings.TypeProtocol = value; }
        }

        /// <summary>
        /// Настройки сетевого интерфейса
        /// </summary>
        [Localizable(true)]
        public GuiNetworkSettings NetworkSettings
        {
            get { return _NetworkSettings; }
        }

        /// <summary>
        /// Имя интерфейса Com-порта
        /// </summary>
        [Localizable(true)]
        public string ComPort
        {
            get { return _settings.SerialPort; }
            set { _settings.SerialPort = value; }
        }

        /// <summary>
        /// Выбранный usb-адаптер
        /// </summary>        
        [Localizable(true)]
        [TypeConverter(typeof(SeveralIdsConverter))]
        public string SelectSerial
        {            
            get { return _settings.UsbSettings.SelectedUsbDevice; }
            set { _settings.UsbSettings.SelectedUsbDevice = value; }
        }

        /// <summary>
        /// Полечение информации о том, видно ли данное поле, или нет в текущем адаптере.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public bool GetVisibleOfProperty(string propertyName)
        {
            // Names are compared exactly and case-sensitively. Any name not listed here is always
            // visible. Each link-specific group is hidden unless its protocol is the current one.
            if (propertyName.Equals("NetworkSettings"))
            {
                if (_settings.TypeProtocol != TypeProtocol.TCP && _settings.TypeProtocol != TypeProtocol.UDP)
                    return false;
            }

            if (propertyName.Equals("SelectSerial"))
            {
                // The adapter selector is shown for both the USB2 (FTD2XX) and USB3 (FTD3XX)
                // adapters.
                if (_settings.TypeProtocol != TypeProtocol.USB2 && _settings.TypeProtocol != TypeProtocol.USB3)
                    return false;
            }

            if (propertyName.Equals("ComPort"))
            {
                if (_settings.TypeProtocol != TypeProtocol.FTDI)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Переопределенный класс для отображения имен в свойствах
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps the collapsed row of this expandable property free of summary
            // text in the grid.
            return "";
        }

        /// <summary>
        /// Список поддерживаемых таранспортов.
        /// </summary>
        /// <returns></returns>
        public List<TypeProtocol> GetSupportTransport()
        {
            // The drop-down offers only the protocols this settings object reports as supported,
            // not every TypeProtocol value.
            return _settings.GetSupportedProtocols();
        }

        public List<UsbDeviceInfo> GetConnectedUsbs()
        {
            return _settings.UsbSettings.listDevice;
        }

        #region Поля

        FusedCoreSettings _settings;
        GuiNetworkSettings _NetworkSettings;        
        String _SerialPortNumber;
        
        #endregion

    }

    /// <summary>
    /// Класс converter'а для особого выбора транспорта
    /// </summary>
    public class SeveralEnumConverter : EnumConverter
    {
        /// <summary>
        /// EnumConverter needs the enum type, which the TypeConverter attribute passes in.
        /// </summary>
        public SeveralEnumConverter(Type type) : base(type) { }

        /// <summary>
        /// Устанавливается список поддерживаемых транспортов.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // This expects the object being edited in the grid to be a GuiMultiTransport. The list
            // is rebuilt on each call, so it follows the current settings.
            return new StandardValuesCollection((context.Instance as GuiMultiTransport).GetSupportTransport());
        }
    }

    /// <summary>
    /// Конвертер для USB аддресов.
    /// </summary>
    public class SeveralIdsConverter : CollectionConverter
    {
        /// <summary>
        /// The Type parameter is there so the converter can be created from the TypeConverter
        /// attribute. CollectionConverter itself needs no argument.
        /// </summary>
        public SeveralIdsConverter(Type type) { }

        /// <summary>
        /// Устанавливается список поддерживаемых USB устройсвт.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override TypeConverter.StandardValuesCollection
            GetStandardValues(ITypeDescriptorContext context)
        {
            // The list is re-queried each time the drop-down opens, so newly attached adapters
            // appear without reopening the grid.
            return new StandardValuesCollection((context.Instance as GuiMultiTransport).GetConnectedUsbs());
        }

        /// <summary>
        /// Получение параметра Standart exclustive 
        /// при значении exclustive == true, у поля появится кнопка выбора из списка
        /// и поле станет только для чтения. Иначе, у него появится всплывающий список
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>        
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning false lets the user type a serial number that is not in the list, as well
            // as pick one from it.
            return false;
        }


        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
