/*
 * GUI unit for a two-channel B386 ADC that owns its CoreB386ADC core. The constructor wraps the
 * core's description and fused transport settings for the property grid and takes the object type
 * and name from the description's short type. It then creates the channels, applies the theme and
 * subscribes to core changes; Dispose removes that subscription and then disposes the core. Time
 * base and synch settings are wrapped anew on every read. Icons are built from layered painters
 * whose status dot follows the description's colour state, and channels are saved to and loaded
 * from XML as "Channel" child nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Runtime.InteropServices;

using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;

using MeterFramework.SellaLio.Helpers;
using MeterFramework.SellaLio.Properties;


namespace MeterFramework.SellaLio
{
    [Guid("4F8F5B6A-6BA2-443D-BD95-91BE114DA3E6")]
    public class GuiB386ADC : GuiUnitWithName
    {
        /// <summary>
        /// Shared by every instance. The inactive image is the same meter bitmap passed through
        /// DisableIcon.
        /// </summary>
        private static readonly ImagePainter _ActivePainter = new ImagePainter(Resources.Meter_24px);
        private static readonly ImagePainter _InactivePainter = new ImagePainter(GuiUnit.DisableIcon(Resources.Meter_24px, Color.Black));
        private GuiDescription _Description;
        private GuiMultiTransport _multiTransport;

        public GuiB386ADC(GuiMeasurement measurement)
            : this(measurement, new CoreB386ADC(measurement.CoreScheme))
        {

        }

        public GuiB386ADC(GuiMeasurement measurement, CoreB386ADC coreDev)
            : base(measurement)
        {
            // CoreDevice must be set first, because the description and transport wrappers, and
            // CoreUnit, all read it.
            CoreDevice = coreDev;
            _Description = new GuiDescription(CoreDevice.Description);
            _multiTransport = new GuiMultiTransport(CoreDevice.FusedSettings);

            _ObjectType = _Description.ShortType;
            _Name = _Description.ShortType;

            // Channels are created after the name is set and before the theme is applied and the
            // change handler is attached.
            CreateChannels();

            ApplyTheme(Measurement.Theme);
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        } 

        protected override void Dispose(bool disposing)
        {
            // The handler is detached first. The core is disposed only after base.Dispose returns,
            // so CoreUnit, which returns CoreDevice, is still non-null while the base cleans up.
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

        [Localizable(true), Category("Common")]
        public GuiDescription Description
        {
            get
            {
                return _Description;
            }
        }

        [Category("Common"),Localizable(true)]
        public GuiMultiTransport MultiTransport
        {
            get
            {
                return _multiTransport;
            }
        }

        [Localizable(true), Category("Settings")]
        public GuiTimeBaseSettings TimeBaseSettings
        {
            get
            {
                // A new wrapper over the core's current settings is built on each read, so no copy
                // is held between reads; SynchSettings below works the same way.
                return new GuiTimeBaseSettings(CoreDevice.CurrentTimeBaseSettings);
            }
        }

        [Localizable(true), Category("Settings")]
        public GuiSynchSettings SynchSettings
        {
            get { return new GuiSynchSettings(CoreDevice.CurrentSynchSettings); }
        }

        [Browsable(false)]
        public CoreB386ADC CoreDevice { get; private set; }

        [Browsable(false)]
        public override CoreUnit CoreUnit { get { return CoreDevice; } }


        /// <summary>
        /// Lazy sequence: the meter image always comes first, then one status dot chosen by
        /// ColorState at the moment it is enumerated. States other than Normal, Orange and Red add
        /// no dot.
        /// </summary>
        private IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                yield return _ActivePainter;
                switch (Description.ColorState)
                {
                    case EnumColorState.Normal: yield return _GreenPointPainter; break;
                    case EnumColorState.Orange: yield return _OrangePointPainter; break;
                    case EnumColorState.Red: yield return _RedPointPainter; break;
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
                // Rebuilt at 24×24 from the layer sequence on every read, so it reflects the
                // colour state at that moment.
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

        public GuiB386AdcChannel ChannelAt(int iIndex)
        {
            // Returns null when the child at that index is not a GuiB386AdcChannel.
            return ChildAt(iIndex) as GuiB386AdcChannel;
        }

        protected void CreateChannels()
        {
            // Two channels, indexes 0 and 1, shown as 1 and 2. Creating each one with this unit as
            // parent is enough for ChildAt, and so ChannelAt, to find it right after.
            for (int i = 0; i < 2; i++)
            {
                new GuiB386AdcChannel(this, i, Resources.Str_Channel + " " + (i + 1), (i + 1).ToString());
            }

            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // Base unit data is written first, then each channel under a "Channel" node.
            // ReadFromXml reads them back in the same order.
            SaveChildsToXml(Childs, dest, "Channel");
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            LoadFixCountChildsFromXml(Childs, src, "Channel", version);
        }

        protected override void AddDefaultCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }
    }
}
