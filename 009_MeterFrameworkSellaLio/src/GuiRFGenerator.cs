/*
 * Presents an RF generator core device in the GUI as a named unit with five channels: set, output,
 * reflected and useful power, plus temperature. The constructor builds or accepts the core, wraps
 * its description and network settings once, copies the short type into the unit's type and name,
 * creates the channels, applies the theme and subscribes to core changes. Dispose reverses the
 * subscription, disposes the base, and then disposes and clears the core. Icons are layered to
 * show the description's colour state, and XML storage covers the channels under the "Channel"
 * tag.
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
    [Guid("571D60A7-57C3-4F6F-90FC-17568374ED18")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [LocalizationResource(typeof(Gui.Localization.StrResources))]
    public class GuiRFGenerator : GuiUnitWithName
    {
        private GuiDescription _Description;
        private GuiNetworkSettings _NetworkSettings;

        #region Конструкторы

        /// <summary>
        /// Creates its own core on the measurement's core scheme.
        /// </summary>
        public GuiRFGenerator(GuiMeasurement measurement)
            : this(measurement, new CoreRFGenerator(measurement.CoreScheme))
        {
        }

        /// <summary>
        /// Takes an existing core; a null measurement or a null core throws ArgumentNullException.
        /// </summary>
        public GuiRFGenerator(GuiMeasurement measurement, CoreRFGenerator adc)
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
            // Wrapped once here and returned as the same object by NetworkSettings on every read.
            _NetworkSettings = new GuiNetworkSettings(CoreDevice.NetworkSettings);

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
        /// Сетевые настройки устройства
        /// </summary>
        [Localizable(true)]
        [Category("Common")]
        public GuiNetworkSettings NetworkSettings
        {
            get
            {
                return _NetworkSettings;
            }
        }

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
        /// Параметры развёртки
        /// </summary>
        [Localizable(true)]
        [Category("Settings")]
        public GuiTimeBaseSettings TimeBaseSettings
        {
            get
            {
                // Unlike the description and network settings, a new wrapper is built on every
                // read around whichever time base is current.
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
        /// Shared by all instances: the same meter bitmap, drawn through DisableIcon for the
        /// inactive state.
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
        public CoreRFGenerator CoreDevice { get; private set; }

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
        public GuiRFGeneratorChannel ChannelAt(int iIndex)
        {
            // Returns null when the child at that index is not a GuiRFGeneratorChannel.
            return ChildAt(iIndex) as GuiRFGeneratorChannel;
        }

        /// <summary>
        /// Five channels in fixed order, indices 0 to 4. The four power channels share the id "М"
        /// and temperature uses "T". The objects are not kept here and are reached afterwards
        /// through ChildAt, which the colour assignments below rely on.
        /// </summary>
        protected void CreateChannels()
        {
            int index = 0;
            new GuiRFGeneratorChannel(this, index, "Уст. мощность", "М");
            index++;
            new GuiRFGeneratorChannel(this, index, "Вых. мощность", "М");
            index++;
            new GuiRFGeneratorChannel(this, index, "Отраж. мощность", "М");
            index++;
            new GuiRFGeneratorChannel(this, index, "Полез. мощность", "М");
            index++;
            new GuiRFGeneratorChannel(this, index, "Температура", "T");
            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
            ChannelAt(2).Color = Color.Orange;
            ChannelAt(3).Color = Color.Magenta;
            ChannelAt(4).Color = Color.Red;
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
