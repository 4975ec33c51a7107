/*
 * Exposes a source description to the property browser as read-only, localizable properties,
 * passing most values straight through and formatting a few. Version joins the hardware and
 * firmware versions. RunningState turns the running-state enum and its age into text, and
 * ColorState maps the same inputs to a colour; both treat an update older than half a minute as
 * stale. GetVisibleOfProperty hides an empty Serial or Version, and ToString gives the one-line
 * summary.
 */
using System;
using System.ComponentModel;
using ValreNor;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Класс, описывает свойства, выводимые в браузере свойств устройства
	/// </summary>
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [LocalizationResource(typeof(StrResources))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GuiDescription
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="deviceDescription"></param>
        public GuiDescription(ISourceDescription deviceDescription)
        {
            // A null description is rejected because every property reads through it.
            if (deviceDescription == null) throw new ArgumentNullException("deviceDescription");

            _deviceDescription = deviceDescription;
        }

        /// <summary>
        /// Тип устройства
        /// </summary>
        [Localizable(true)]
        public string Type
        {
            get { return _deviceDescription.Type; }
        }

        /// <summary>
        /// Краткий тип устройства
        /// </summary>
        [Browsable(false)]
        public string ShortType
        {
            get { return _deviceDescription.ShortType; }
        }

        /// <summary>
        /// Серийный номер
        /// </summary>
        [Localizable(true)]
        public string Serial
        {
            get { return _deviceDescription.Serial; }
        }

        /// <summary>
        /// Номер версии (аппаратный и прошивки)
        /// </summary>
        [Localizable(true)]
        public string Version
        {
            get
            {
                // If both parts are empty the result is null, which GetVisibleOfProperty treats as
                // hidden. If only one part is present, the format keeps just that part: HardVer
                // "2" with an empty FirmVer gives "2", and "2" with "5" gives "2.5".
                if (String.IsNullOrEmpty(_deviceDescription.HardVer) && String.IsNullOrEmpty(_deviceDescription.FirmVer)) return null;
                string version = "{0}.{1}";
                if (String.IsNullOrEmpty(_deviceDescription.HardVer)) version = "{1}";
                else if (String.IsNullOrEmpty(_deviceDescription.FirmVer)) version = "{0}";
                return String.Format(version, _deviceDescription.HardVer, _deviceDescription.FirmVer);
            }
        }

        /// <summary>
        /// Интерфейсы, через которые производится связь с устройством
        /// </summary>
        [Localizable(true)]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumDeviceInterface Interface
        {
            get { return _deviceDescription.Interface; }
        }

        /// <summary>
        /// Состояние финкционирования устройства
        /// </summary>
        [Localizable(true)]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumSourceState State
        {
            get { return _deviceDescription.State; }
        }

        /// <summary>
        /// Состояние вычислительного состояния устройства
        /// </summary>
        [Localizable(true)]
        public string RunningState
        {
            get
            {
                EnumRunningState runningState = _deviceDescription.RunningState;

                // Stopped and StoppedWithError are reported without an age; the second uses a
                // fixed string rather than a resource.
                if (runningState == EnumRunningState.Stopped) return GuiResources.GuiDescription_RunningState_Stopped;
                else if (runningState == EnumRunningState.StoppedWithError) return "остановлено (ошибка)";

                // Age of the last running-state update. Under 30 seconds the state counts as fresh
                // and is shown without a time suffix. A future timestamp gives a negative age and
                // also counts as fresh.
                TimeSpan t = DateTime.Now - _deviceDescription.LastUpdateRunningState;
                if (t.TotalMinutes < 0.5)
                {
                    // Every fresh state other than Stopping reads as running.
                    if (runningState != EnumRunningState.Stopping)
                        return GuiResources.GuiDescription_RunningState_Running;

                    return GuiResources.GuiDescription_RunningState_Stop;
                }

                //Время состояния
                string statusTime;
                // Up to one hour the age is shown in minutes with one decimal. Beyond that it
                // shows whole hours and the leftover whole minutes, so 1.75 h becomes " (1ч.
                // 45мин.)".
                if (t.TotalHours <= 1)
                {
                    statusTime = String.Format(" ({0:f1}мин.)", t.TotalMinutes);
                }
                else
                {
                    statusTime = String.Format(" ({0}ч. {1}мин.)", (int)t.TotalHours,
                                               (int)((t.TotalHours - (int)t.TotalHours)*60));
                }

                //Состояние
                string status = "не задано";
                // States not listed here keep the "не задано" text; Stopped and StoppedWithError
                // never reach this switch.
                switch (runningState)
                {
                    case EnumRunningState.Stopping:
                        status = "остановка";
                        break;
                    case EnumRunningState.WaitReady:
                        status = "ожидание готовности";
                        break;
                    case EnumRunningState.WaitData:
                        status = "ожидание данных";
                        break;
                    case EnumRunningState.ProcessData:
                        status = "обработка данных";
                        break;
                    case EnumRunningState.GetData:
                        status = "загрузка данных";
                        break;
                }

                return status + statusTime;
            }
        }

        /// <summary>
        /// Colour for the device state. Stopped is Red unless State is Ready, in which case it is
        /// Normal. Stopped with an error is Red, a running state older than 30 seconds is Orange,
        /// and a fresh one is Green. The 0.5-minute threshold is the same as in RunningState.
        /// </summary>
        [Browsable(false)]
        public EnumColorState ColorState
        {
            get
            {
                EnumRunningState runningState = _deviceDescription.RunningState;

                if (runningState == EnumRunningState.Stopped)
                {
                    if (State != EnumSourceState.Ready) return EnumColorState.Red;

                    return EnumColorState.Normal;
                }
                if (runningState == EnumRunningState.StoppedWithError) return EnumColorState.Red;

                TimeSpan t = DateTime.Now - _deviceDescription.LastUpdateRunningState;

                if (t.TotalMinutes >= 0.5) return EnumColorState.Orange;

                return EnumColorState.Green;
            }
        }

        /// <summary>
        /// Описание подключенных каналов
        /// </summary>
        [Localizable(true)]
        public int ChannelCount
        {
            get { return _deviceDescription.ChannelCount; }
        }

        /// <summary>
        /// One-line summary in the form "ShortType (Interface:state)". The state is localized
        /// through StrResources, while Interface is formatted as its plain enum text.
        /// </summary>
        public override string ToString()
        {
            string stateStr = ResourceLib.GetEnumValue(typeof(StrResources), State);
            return String.Format("{0} ({1}:{2})", ShortType, Interface, stateStr);
        }

        /// <summary>
        /// Visibility hook for the property browser: hides Serial and Version when they are empty.
        /// Every other name, including unknown ones, stays visible.
        /// </summary>
        public bool GetVisibleOfProperty(string propertyName)
        {
            //Серийный номер
            if (propertyName == "Serial" && string.IsNullOrEmpty(Serial))
                return false;
            //Версия
            if (propertyName == "Version" && string.IsNullOrEmpty(Version))
                return false;

            return true;
        }

        /// <summary>
        /// Assigned once in the constructor; each property reads it on every access instead of
        /// caching values.
        /// </summary>
        private ISourceDescription _deviceDescription;
    }
}
