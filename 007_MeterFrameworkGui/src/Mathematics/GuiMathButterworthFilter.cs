namespace MeterFramework.Gui.Mathematics
{
    using ValreNor;
    using ValreNor.Xml;
    using MeterFramework.Core;
    using MeterFramework.Core.MathFunctions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// Represents math Butterworth Filter.
    /// </summary>
    [Guid("3D83E4D2-5F86-4B8B-8000-1EAA85E65548")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathButterworthFilter : GuiMathUnit
    {
        /// <summary>
        /// The math function.
        /// </summary>
        private MF_ButterworthFilter _mathFunction;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiMathButterworthFilter"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        /// <param name="coreMath">
        /// The core math.
        /// </param>
        public GuiMathButterworthFilter(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, coreMath)
        {
            // The filter reads exactly one input signal; the count must be set before the math
            // function is created from the inputs.
            CoreMath.SetInputsCount(1);

            _Name = "Фильтр Баттерворта";
            _ObjectType = "Фильтр Баттерворта";

            // Created after the input count is fixed so the function is built from that single
            // input's signal wrapper.
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiMathButterworthFilter"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        public GuiMathButterworthFilter(GuiMeasurement measurement)
            : this(measurement, null)
        {
        }

        /// <summary>
        /// Creates the math function.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// Returns new FilterFunction.
        /// </returns>
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            // FirstOrDefault passes null to the filter when there are no inputs, rather than
            // throwing.
            var param = args.FirstOrDefault();
            // The field is kept so the property accessors below read and write the same function
            // instance the core unit runs.
            _mathFunction = new MF_ButterworthFilter(param);

            return _mathFunction;
        }

        /// <summary>
        /// Gets or sets the fcut1.
        /// </summary>
        [Localizable(true)]
        public string Fcut1
        {
            get
            {
                return FloatNumberFormatter.ToString(_mathFunction.Fcut1, "Гц");
            }

            set
            {
                double fcut = FloatNumberFormatter.ToDouble(value, "Гц");
                // Exact comparison skips the change notification when the parsed value equals the
                // current one, so re-entering the same text does not trigger recalculation.
                if (_mathFunction.Fcut1 == fcut)
                    return;

                _mathFunction.Fcut1 = fcut;

                // Changes made to the existing function in place are announced so the core unit
                // recomputes with the new cutoff.
                CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        /// <summary>
        /// Gets or sets the fcut2.
        /// </summary>
        [Localizable(true)]
        public string Fcut2
        {
            get
            {
                return FloatNumberFormatter.ToString(_mathFunction.Fcut2, "Гц");
            }

            set
            {
                double fcut = FloatNumberFormatter.ToDouble(value, "Гц");
                if (_mathFunction.Fcut2 == fcut)
                    return;

                _mathFunction.Fcut2 = fcut;

                CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        [Localizable(true)]
        public int Order
        {
            get
            {
                return _mathFunction.Order;
            }

            set
            {
                // Skipping equal values avoids a needless NewData notification.
                if (_mathFunction.Order == value)
                    return;

                _mathFunction.Order = value;
                CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        /// <summary>
        /// Gets or sets the type of the filter.
        /// </summary>
        /// <value>
        /// The type of the filter.
        /// </value>
        [Localizable(true)]
        public EnumFilterType FilterType
        {
            get
            {
                return _mathFunction.Type;
            }

            set
            {
                if (_mathFunction.Type == value)
                    return;

                _mathFunction.Type = value;
                CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        /// <summary>
        /// Writes the object's properties to the xml.
        /// </summary>
        /// <param name="dest">
        /// The destination node.
        /// </param>
        public override void WriteToXml(XmlNode dest)
        {
            // Base settings are written first; ReadFromXml reads them in the same order.
            base.WriteToXml(dest);

            // Cutoffs are stored as raw doubles, not as the unit-suffixed display strings the
            // properties return.
            XMLLib.AddXmlNode(dest, "Fcut1", _mathFunction.Fcut1);
            XMLLib.AddXmlNode(dest, "Fcut2", _mathFunction.Fcut2);
            XMLLib.AddXmlNode(dest, "Order", Order);
            XMLLib.AddXmlNode(dest, "FilterType", this.FilterType);
        }

        /// <summary>
        /// Reads the object's properties from the specified xml.
        /// </summary>
        /// <param name="src">
        /// The source node.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            // Each setting is optional: a missing node leaves the current value in place, so older
            // files still load.
            double oldFcut1 = _mathFunction.Fcut1, oldFcut2 = _mathFunction.Fcut2;
            XmlNode nd = XMLLib.GetXmlNode(src, "Fcut1");
            if (nd != null)
                _mathFunction.Fcut1 = XMLLib.NodeToDouble(nd);

            nd = XMLLib.GetXmlNode(src, "Fcut2");
            if (nd != null)
                _mathFunction.Fcut2 = XMLLib.NodeToDouble(nd);

            if (_mathFunction.Fcut1 != oldFcut1 || _mathFunction.Fcut2 != oldFcut2)
                CoreMath.ProcessCoreMessage(EnumCoreMessage.NewData);

            nd = XMLLib.GetXmlNode(src, "Order");
            // Order and FilterType go through the properties, which notify the core unit when the
            // loaded value differs.
            if (nd != null)
                this.Order = XMLLib.NodeToInt32(nd);

            nd = XMLLib.GetXmlNode(src, "FilterType");
            if (nd != null)
                this.FilterType = (EnumFilterType)XMLLib.NodeToEnum(nd, EnumFilterType.Lowpass);
        }
    }
}
