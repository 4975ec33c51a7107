/*
 * Presents one input of a GuiB360ADCS device as a channel with an editable sensor type. The
 * channel stores no sensor value of its own: Sensor forwards each read and write to the owner's
 * SpecCoreDevice, addressed by this channel's OutputIndex.
 */
using GuiX = MeterFramework.SellaLio.Properties;

using System.ComponentModel;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Gui.Localization;
using MeterFramework.SellaLio.Helpers;

using GuiXX = MeterFramework.SellaLio;

namespace MeterFramework.SellaLio
{
    #region B360ADCSChannel

    /// <summary>
    /// Представления входа преобразователя для прибора "Вихрь"
    /// </summary>
	public class GuiB360ADCSChannel : GuiADCBaseChannel
    {
        /// <summary>
        /// Получить прибор, владельца входа
        /// </summary>
        private GuiB360ADCS _GuiDevice;

        /// <summary>
        /// The owner is kept with its concrete type so Sensor can reach SpecCoreDevice; outputIndex
        /// picks the device's sensor slot for this channel.
        /// </summary>
        public GuiB360ADCSChannel(GuiB360ADCS adc, int outputIndex, string name, string id)
            : base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
        }

        /// <summary>
        /// Тип датчика входного канала
        /// </summary>
        [Category("Settings")]
        [Localizable(true)]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumB360SSensorType Sensor
        {
            get
            {
                return _GuiDevice.SpecCoreDevice.GetSensor(OutputIndex);
            }
            set
            {
                _GuiDevice.SpecCoreDevice.SetSensor(OutputIndex, value);
            }
        }
    }

    #endregion

}
