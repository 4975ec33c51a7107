/*
 * Presents a DME5000 core device in the GUI as a named unit with two channels, displacement and
 * velocity, which match the core's outputs 0 and 1. The constructor builds or accepts the core,
 * copies its short type into the unit's type and name, creates the channels, applies the theme and
 * subscribes to core changes. Dispose undoes the subscription, disposes the base and then the
 * core. Properties expose the description, the serial port and the current time-base settings,
 * icons are layered to show the description's colour state, and XML storage covers the channels
 * under the "Channel" tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using System.Runtime.InteropServices;
using MeterFramework.Gui;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("BE95D293-7DE9-4068-B485-288E2719D908")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [LocalizationResource(typeof(Gui.Localization.StrResources))]
    public class GuiDME5000 : GuiUnitWithName
    {
        private GuiDescription _Description;

        #region Конструкторы

        /// <summary>
        /// Creates its own core on the measurement's core scheme.
        /// </summary>
        public GuiDME5000(GuiMeasurement measurement)
            : this(measurement, new CoreDME5000(measurement.CoreScheme))
        {
        }

        /// <summary>
        /// Takes an existing core; a null measurement or a null core throws ArgumentNullException.
        /// </summary>
        public GuiDME5000(GuiMeasurement measurement, CoreDME5000 adc)
            : base(measurement)
        {
            if (measurement == null)
            {
                throw new ArgumentNullException("measurement");
            }
            if (adc == null)
            {
                throw new ArgumentNullException("adc");
            }
            CoreDevice = adc;

            _Description = new GuiDescription(CoreDevice.Description);

            // Type and name both start as the device's short type.
            _ObjectType = _Description.ShortType;
            _Name = _Description.ShortType;

            CreateChannels();

            ApplyTheme(Measurement.Theme);

            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// The subscription is dropped before base disposal, and the core is disposed after it and
        /// then cleared; with disposing false, neither step runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            if (disposing)
            {
                CoreDevice.Dispose();
                CoreDevice = null;
            }
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Описание
        /// </summary>
        [Localizable(true)]
        [Category("Common")]
        public GuiDescription Description
        {
            get
            {
                return _Description;
            }
        }

        /// <summary>
        /// Порт подключения
        /// </summary>
        public string Port
        {
            get { return CoreDevice.Port; }
            // Passes straight through to the core, which sets the serial transport's port name.
            set { CoreDevice.Port = value; }
        }

        /// <summary>
        /// Параметры развёртки
        /// </summary>
        [Localizable(true)]
        [Category("Settings")]
        public GuiTimeBaseSettings TimeBaseSettings
        {
            get
            {
                // A fresh wrapper is built on every read around whichever time base is current at
                // that moment.
                return new GuiTimeBaseSettings(CoreDevice.CurrentTimeBaseSettings);
            }
        }


        #endregion

        #region Иконка

        /// <summary>
        /// Активная иконка
        /// </summary>
        private static readonly ImagePainter _ActivePainter = new ImagePainter(Properties.Resources.Meter_24px);
        /// <summary>
        /// Shared by all instances: the same bitmap, drawn through DisableIcon for the inactive
        /// state.
        /// </summary>
        private static readonly ImagePainter _InactivePainter = new ImagePainter(DisableIcon(Properties.Resources.Meter_24px, Color.Black));
        /// <summary>
        /// The base bitmap comes first, then at most one status dot for green, orange or red; any
        /// other colour state adds no dot.
        /// </summary>
        private IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                yield return _ActivePainter;

                switch (Description.ColorState)
                {
                    case EnumColorState.Green:
                        yield return _GreenPointPainter;
                        break;
                    case EnumColorState.Orange:
                        yield return _OrangePointPainter;
                        break;
                    case EnumColorState.Red:
                        yield return _RedPointPainter;
                        break;
                    default:
                        break;
                }
            }
        }
        private IEnumerable<IconLayerPainter> InactiveIconLayers
        {
            get
            {
                yield return _InactivePainter;
            }
        }

        public override Image ActiveIcon
        {
            get
            {
                // Composited through GetTransparentIcon at 24×24 from the layers above.
                return IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, ActiveIconLayers);
            }
        }

        public override Image InactiveIcon
        {
            get
            {
                return IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, InactiveIconLayers);
            }
        }

        #endregion

        #region Ядро

        /// <summary>
        /// Ядро устройства
        /// </summary>
        [Browsable(false)]
        public CoreDME5000 CoreDevice { get; private set; }

        /// <summary>
        /// Ядро устройства
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit
        {
            get
            {
                return CoreDevice;
            }
        }

        #endregion

        #region Дети

        /// <summary>
        /// Канал по индексу
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public GuiChannel ChannelAt(int iIndex)
        {
            // Returns null when the child at that index is not a GuiChannel.
            return ChildAt(iIndex) as GuiChannel;
        }

        /// <summary>
        /// The channel objects are not kept here; they are reached afterwards through ChildAt, with
        /// indices 0 and 1 lining up with the core's position and velocity outputs.
        /// </summary>
        protected void CreateChannels()
        {
            int index = 0;            
            new GuiChannel(this, index, "Перемещение", "S");
            index++;   
            new GuiChannel(this, index, "Скорость", "V");
            ChannelAt(0).Color = Color.Magenta;
            ChannelAt(1).Color = Color.Blue;
        }

        #endregion

        #region XML

        /// <summary>
        /// Проверка соединения
        /// </summary>
        [Browsable(false)]
        public bool CheckConnection()
        {
            // Always reports no connection.
            return false;
        }

        /// <summary>
        /// Запись в XML
        /// </summary>
        /// <param name="dest"></param>
        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // Channels are written after the base data as "Channel" nodes, and ReadFromXml reads
            // them back under the same tag.
            SaveChildsToXml(Childs, dest, "Channel");
        }

        /// <summary>
        /// Загрузка из XML
        /// </summary>
        /// <param name="src"></param>
        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            // The base data is read before the channels, in the same order WriteToXml writes them.
            LoadFixCountChildsFromXml(Childs, src, "Channel", version);
        }

        #endregion

        protected override void AddDefaultCommands()
        {
            // Context commands: delete the unit, show its signals on a new graph panel, and open
            // the properties panel.
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }
    }
}
