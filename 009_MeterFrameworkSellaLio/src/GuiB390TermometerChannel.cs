/*
 * Presents one input of a GuiB390Termometer as a channel in the tree and property panel. The
 * sensor type lives in the thermometer's CoreDevice and is read and written there through
 * OutputIndex, so each of the device's channels edits its own slot.
 */
using GuiX = MeterFramework.SellaLio.Properties;
using MeterFramework.Gui;
using MeterFramework.Core;
using ValreNor.Transport;
using System.Runtime.InteropServices;
using System.ComponentModel;
using MeterFramework.Gui.Localization;

using GuiXX = MeterFramework.SellaLio;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Входной канал термометра
    /// </summary>
    [LocalizationResourceAttribute(new System.Type[] { typeof(SellaLioStrResources), typeof(StrResources) })]
    [Guid("18C9E9A6-9630-4064-B6B4-651E6E935D18")]
    public class GuiB390TermometerChannel : GuiChannel
    {
        /// <summary>
        /// Получить прибор, владельца входа
        /// </summary>
        private GuiB390Termometer _GuiDevice;

        public GuiB390TermometerChannel(GuiB390Termometer adc, int outputIndex, string name, string id)
            : base(adc, outputIndex, name, id)
        {
            // Paired with the unsubscription in Dispose, so a disposed channel stops receiving
            // core change events.
            _GuiDevice = adc;
            // Подписаться на сообщения сиситемы
            this.CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Отписаться от сообщений системы
                this.CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);
        }

        // Always reports true, and the setter discards any value, so this channel cannot be
        // switched off through Enabled.
        public override bool Enabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        [Category("Settings")]
        [Localizable(true)]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumB390SensorType Sensor
        {
            get
            {
                return _GuiDevice.CoreDevice.GetSensor(this.OutputIndex);
            }
            set
            {
                _GuiDevice.CoreDevice.SetSensor(this.OutputIndex, value);
            }
        }
        #region Обработка сообщений мыши

        // Only text-file export of the signal and the properties panel are offered; unlike the
        // thermometer itself, no delete command is added.
        protected override void AddDefaultCommands()
        {
            _Commands.Add(new SaveSignalToTxtFile(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #endregion

    }
}
