/*
 * Wraps a CoreVirtualDevice for the GUI. The constructor adopts the given core device or creates
 * one, offers three signal shapes, pushes the selected shape's core extender to the core device,
 * and subscribes to the core unit's change event. Property-grid properties forward the noise and
 * time-base settings to the core device, and the XML methods persist the selected shape as its
 * index in GeneratedSignalValues. Dispose unsubscribes first and then disposes the core device.
 */
using System.ComponentModel;
using System.Drawing;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui.VirtualDevice;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.Xml;
using System.Collections.Generic;
using System.Xml;

namespace MeterFramework.Gui
{
    using ValreNor;
    using System;

    [Guid("BA2EB7C4-A101-4CC5-BFA1-D0AC7B7F0E0D")]
    public class GuiVirtualDevice : GuiOutput
    {
        /// <summary>
        /// The painters are static, so every instance shares them; the inactive painter is a
        /// disabled rendering of the same icon.
        /// </summary>
        private static readonly ImagePainter _ActivePainter = new ImagePainter(GuiResources.ICO24_SimpleGenerator);
        private static readonly ImagePainter _InactivePainter = new ImagePainter(GuiUnit.DisableIcon(GuiResources.ICO24_SimpleGenerator, Color.Black));

        private CoreVirtualDevice _CoreDevice;
        private GuiDescription _Description;
        private GuiVirtualSignalExtender _GeneratedSignal;

        #region Constructors
        public GuiVirtualDevice(GuiMeasurement measurement, CoreVirtualDevice coreVirtDevice) : base(measurement, 0)
        {
            Color = Color.LightBlue;
            _CoreDevice = coreVirtDevice;
            // When no core device is given, a new one is created on the measurement's scheme.
            if (_CoreDevice == null)
                _CoreDevice = new CoreVirtualDevice(measurement.CoreScheme);

            _Description = new GuiDescription(_CoreDevice.Description);
            _ObjectType = _Description.ShortType;
            _Name = _Description.ShortType;

            // The order of this list fixes the indexes that WriteToXml saves, so reordering it
            // changes which shape an existing file loads.
            GeneratedSignalValues = new List<GuiVirtualSignalExtender>
            {
                new GuiConstLevelSignal(this),
                new GuiSinusSignal(this),
                new GuiRectangularPulsesSignal(this)
            };
            // Index 1 makes the sine the default, and the setter also hands its core extender to
            // the core device.
            GeneratedSignal = GeneratedSignalValues[1];
            AddGuiCommands();

            // Subscribing after the default shape is chosen keeps the handler from seeing the
            // settings change that the selection raises.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }
        public GuiVirtualDevice(GuiMeasurement measurement) : this(measurement, null)
        { }
        #endregion

        /// <summary>
        /// Добавляем стандартные математические команды к текущему объекту
        /// </summary>
        private void AddGuiCommands()
        {
            GuiOutput.AddMathCommands(_Commands, this);
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new SaveSignalToTxtFile(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed while CoreUnit still returns the core device, which is
                // set to null further down.
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            if (disposing)
            {
                // The core device is disposed even when the caller passed it in.
                _CoreDevice.Dispose();
                _CoreDevice = null;
            }
        }

        #region Свойства объекта
        [Browsable(false)]
        public override CoreUnit CoreUnit => _CoreDevice;

        protected override IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                // Layers are drawn in order: icon, border, then a status dot matching ColorState;
                // any other state gets no dot.
                yield return _ActivePainter;
                yield return _IconBorderPainter;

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
                }
            }
        }

        protected override IEnumerable<IconLayerPainter> InactiveIconLayers
        {
            get
            {
                yield return _InactivePainter;
                yield return _IconBorderPainter;
            }
        }

        [Localizable(true), Category("Common")]
        public GuiDescription Description => _Description;

        [Localizable(true), Category("SignalSettings"), TypeConverter(typeof(ExpandableObjectWithListConverter))]
        public GuiVirtualSignalExtender GeneratedSignal
        {
            get { return _GeneratedSignal; }
            set
            {
                if (_GeneratedSignal == value) return;
                _GeneratedSignal = value;
                // Selecting a shape immediately replaces the generator's signal in the core
                // device.
                _CoreDevice.GeneratedSignal = _GeneratedSignal.CoreExtender;
            }
        }

        [Browsable(false)]
        public List<GuiVirtualSignalExtender> GeneratedSignalValues { get; private set; }

        [Localizable(true), Category("Settings")]
        public GuiTimeBaseSettings TimeBaseSettings => new GuiTimeBaseSettings(_CoreDevice.CurrentTimeBaseSettings);

        [Localizable(true), Category("SignalSettings"), TypeConverter(typeof(BooleanTypeConverterForLocalization))]
        public bool AddNoise
        {
            get { return _CoreDevice.AddNoise; }
            set { _CoreDevice.AddNoise = value; }
        }

        [Localizable(true), Category("SignalSettings")]
        public string NoiseToSignal
        {
            // Text is converted with FloatNumberFormatter in both directions.
            get { return FloatNumberFormatter.ToString(_CoreDevice.NoiseToSignal); }
            set { _CoreDevice.NoiseToSignal = FloatNumberFormatter.ToDouble(value); }
        }

        #endregion

        #region Xml
        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            XMLLib.AddXmlNode(dest, "GeneratedSignal", GeneratedSignalValues.IndexOf(GeneratedSignal));
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);
            var node = XMLLib.GetXmlNode(src, "GeneratedSignal");
            if (node != null)
                GeneratedSignal = GeneratedSignalValues[MathLib.Bound(node.NodeToInt32(), 0, GeneratedSignalValues.Count - 1)];
        }
        #endregion
    }
}
