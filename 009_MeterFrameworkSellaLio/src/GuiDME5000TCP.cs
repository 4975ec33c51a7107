/*
 * GUI unit for a DME5000 device reached over TCP, with two fixed channels: S at index 0 and V at
 * index 1. The two-argument constructor rejects null inputs and wraps the core's description and
 * network settings for the property grid. It then names the unit from the description's short
 * type, creates the channels, applies the theme and subscribes to core changes. Dispose detaches
 * that handler and then disposes the owned core. Icons are layered from a shared meter image and a
 * status dot, and channels are stored in XML as "Channel" nodes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui.Localization;
using System.Xml;
using MeterFramework.Core;
using System.Runtime.InteropServices;

using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("EAE8D6CF-7A76-4DD7-90CA-F5F2083CA565")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [LocalizationResource(typeof(StrResources))]
    public class GuiDME5000TCP : GuiUnitWithName
    {
        private static readonly ImagePainter _ActivePainter = new ImagePainter(Resources.Meter_24px);
        private static readonly ImagePainter _InactivePainter = new ImagePainter(GuiUnit.DisableIcon(Resources.Meter_24px, Color.Black));
        private GuiDescription _Description;
        private GuiNetworkSettings _NetworkSettings;

        public GuiDME5000TCP(GuiMeasurement measurement)
            : this(measurement, new CoreDME5000TCP(measurement.CoreScheme))
        {

        }

        public GuiDME5000TCP(GuiMeasurement measurement, CoreDME5000TCP adc)
            : base(measurement)
        {
            // Either null argument raises ArgumentNullException before any field of this class is
            // set.
            if (measurement == null)
                throw new ArgumentNullException(nameof(measurement));
            if (adc == null)
                throw new ArgumentNullException(nameof(adc));
            // Set before the wrappers below, which read the core's description and network
            // settings.
            CoreDevice = adc;
            _Description = new GuiDescription(CoreDevice.Description);
            // Built once and kept, unlike TimeBaseSettings, which wraps the current settings anew
            // on every read.
            _NetworkSettings = new GuiNetworkSettings(CoreDevice.NetworkSettings);
            _ObjectType = _Description.ShortType;
            _Name = _Description.ShortType;

            CreateChannels();

            ApplyTheme(Measurement.Theme);
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is removed first. The core is disposed only after base.Dispose, so
            // CoreUnit still returns it during the base cleanup, and CoreDevice is null
            // afterwards.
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

        [Localizable(true), Category("Common")]
        public GuiNetworkSettings NetworkSettings
        {
            get
            {
                return _NetworkSettings;
            }
        }

        [Localizable(true), Category("Settings")]
        public GuiTimeBaseSettings TimeBaseSettings
        {
            get
            {
                return new GuiTimeBaseSettings(CoreDevice.CurrentTimeBaseSettings);
            }
        }
 
        /// <summary>
        /// Meter image first, then a dot for Normal, Orange or Red. Any other colour state gives
        /// the plain image.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IconLayerPainter> ActiveIconLayers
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
        private System.Collections.Generic.IEnumerable<IconLayerPainter> InactiveIconLayers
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
                // Recomposed at 24×24 on each read, so the dot tracks the current colour state.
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
        [Browsable(false)]
        public CoreDME5000TCP CoreDevice { get; private set; }

        [Browsable(false)]
        public override CoreUnit CoreUnit { get { return CoreDevice; } }

        public GuiChannel ChannelAt(int iIndex)
        {
            // Null when the child at that index is not a GuiChannel.
            return ChildAt(iIndex) as GuiChannel;
        }

        protected void CreateChannels()
        {
            // The counter goes 0 then 1, so the creation order fixes which index S and V have.
            // ChannelAt and the colours below depend on that order.
            int i = 0;
            new GuiChannel(this, i, "Перемещение", "S"); i++;
            new GuiChannel(this, i, "Скорость", "V");

            ChannelAt(0).Color = Color.Magenta;
            ChannelAt(1).Color = Color.Blue;
        }

        [Browsable(false)]
        public bool CheckConnection()
        {
            return false;
        }
        
        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // Base data is written first, then the two channels as "Channel" nodes. ReadFromXml
            // reads them in the same order.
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
