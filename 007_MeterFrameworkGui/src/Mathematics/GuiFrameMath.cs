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
    /// Represents extended parameters of math unit.
    /// </summary>
    [Guid("B970975C-D922-4761-8AB1-DB63F2DB4B0A")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiFrameMath : GuiMathUnit
    {
        /// <summary>
        /// Represents math parameter.
        /// </summary>
        public enum EnumMathParameter
        {
            /// <summary>
            /// Represents RMS value.
            /// </summary>
            RMS,

            /// <summary>
            /// Represents mean value.
            /// </summary>
            Mean,

            /// <summary>
            /// Represents min value.
            /// </summary>
            Min,

            /// <summary>
            /// Represents max value.
            /// </summary>
            Max,

            /// <summary>
            /// Represents STD.
            /// </summary>
            STD,

            /// <summary>
            /// Represents Smooth.
            /// </summary>
            Smooth
        }

        /// <summary>
        /// Represents captions of every math parameter.
        /// </summary>
        public static string[] ParameterCaptions = new[]
                                                  {
                                                      "RMS", GuiResources.GuiParamMean,
                                                      GuiResources.GuiMathMin,
                                                      GuiResources.GuiMathMax,
                                                      GuiResources.GuiParamDev,
                                                      GuiResources.GuiCmdSmoothing
                                                  };

        /// <summary>
        /// Represents core math unit types, that support each parameter.
        /// </summary>
        private static Type[] ParameterType = new[]
                                              {
                                                  typeof(MF_F_RMS),
                                                  typeof(MF_F_Mean),
                                                  typeof(MF_F_Min),
                                                  typeof(MF_F_Max),
                                                  typeof(MF_F_STD),
                                                  typeof(MF_F_Smoothing)
                                              };

        /// <summary>
        /// The math parameter.
        /// </summary>
        private EnumMathParameter _parameter;

        /// <summary>
        /// Defs the units getter.
        /// </summary>
        /// <param name="inputUnits">
        /// The input units.
        /// </param>
        /// <returns>
        /// Returns the first unit name.
        /// </returns>
        private static string DefUnitsGetter(string[] inputUnits)
        {
            // Output units are taken from the single input; this assumes at least one input unit
            // name is present.
            return inputUnits[0];
        }

        /// <summary>
        /// The decimation factor.
        /// </summary>
        private int _decimation = 10;

        /// <summary>
        /// Represents frame size.
        /// </summary>
        private int _frameSize = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiFrameMath"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        /// <param name="coreMath">
        /// The core math.
        /// </param>
        /// <param name="param">
        /// The param.
        /// </param>
        public GuiFrameMath(GuiMeasurement measurement, CoreMathUnit coreMath, EnumMathParameter param)
            : base(measurement, coreMath)
        {
            // Frame statistics use one input; the count must be set before the function is created
            // from the inputs.
            CoreMath.SetInputsCount(1);
            CoreMath.DefUnitsGetter = DefUnitsGetter;
            _parameter = param;
            // ParameterCaptions and ParameterType are indexed by the enum value, so both arrays
            // must keep the enum's order and length.
            _ObjectType = ParameterCaptions[(int)_parameter];
            // Smoothing outputs every sample over a short window, so it overrides the defaults of
            // decimation 10 and frame 100 with 1 and 11.
            if (_parameter == EnumMathParameter.Smooth)
            {
                _decimation = 1;
                _frameSize = 11;
            }

            // Created after the defaults are adjusted, since CreateMathFunction copies _decimation
            // and _frameSize into the new function.
            CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            _Name = ParameterCaptions[(int)Parameter];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiFrameMath"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        /// <param name="coreMath">
        /// The core math.
        /// </param>
        public GuiFrameMath(GuiMeasurement measurement, CoreMathUnit coreMath)
            : this(measurement, coreMath, EnumMathParameter.Mean)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiFrameMath"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        public GuiFrameMath(GuiMeasurement measurement)
            : this(measurement, (CoreMathUnit)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiFrameMath"/> class.
        /// </summary>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        /// <param name="param">
        /// The param.
        /// </param>
        public GuiFrameMath(GuiMeasurement measurement, EnumMathParameter param)
            : this(measurement, null, param)
        {
        }

        /// <summary>
        /// Method for creating math functions.
        /// </summary>
        /// <param name="args">
        /// The parameters.
        /// </param>
        /// <returns>
        /// Returns the math function.
        /// </returns>
        protected override ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            // First throws if there is no input, unlike the Butterworth unit's FirstOrDefault.
            var param = args.First();

            // The concrete type is chosen by the parameter; each type must derive from
            // MF_FrameMath and have a constructor taking one input function.
            var function = (MF_FrameMath)Activator.CreateInstance(ParameterType[(int)_parameter], param);

            function.Decimation = _decimation;
            function.FrameSize = _frameSize;

            return function;
        }

        /// <summary>
        /// Gets or sets the math parameter.
        /// </summary>
        [Browsable(false)]
        public EnumMathParameter Parameter
        {
            get
            {
                return _parameter;
            }

            set
            {
                if (_parameter == value)
                    return;

                // Changing the parameter replaces the whole core function, since each statistic is
                // a different type.
                _parameter = value;
                // Only the object type caption follows the parameter; the name set in the
                // constructor is not updated here.
                _ObjectType = ParameterCaptions[(int)_parameter];
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }

        /// <summary>
        /// Gets or sets the decimation factor.
        /// </summary>
        [Localizable(true)]
        public int Decimation
        {
            get
            {
                return _decimation;
            }

            set
            {
                // The check compares the raw value, so an out-of-range value equal to nothing
                // current still gets clamped and rebuilds the function.
                if (_decimation == value)
                    return;

                // Clamped to 1..1000; for example 0 becomes 1 and 5000 becomes 1000.
                _decimation = MathLib.Bound(value, 1, 1000);
                // Decimation is fixed at creation, so the function is rebuilt rather than altered
                // in place.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
            }
        }

        /// <summary>
        /// Gets or sets the frame size.
        /// </summary>
        [Localizable(true)]
        public int FrameSize
        {
            get
            {
                return _frameSize;
            }

            set
            {
                if (_frameSize == value)
                    return;

                // Clamped to 3..10000; for example 1 becomes 3.
                _frameSize = MathLib.Bound(value, 3, 10000);
                // Frame size is also applied only at creation, so the function is rebuilt.
                CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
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
            base.WriteToXml(dest);

            XMLLib.AddXmlNode(dest, "Decimation", Decimation);
            XMLLib.AddXmlNode(dest, "FrameSize", FrameSize);
            XMLLib.AddXmlNode(dest, "Parameter", Parameter);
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
            // Each assignment below goes through a property, so every setting that changes
            // rebuilds the function.
            base.ReadFromXml(src, version);

            XmlNode nd = XMLLib.GetXmlNode(src, "Decimation");
            if (nd != null)
                Decimation = XMLLib.NodeToInt32(nd);

            nd = XMLLib.GetXmlNode(src, "FrameSize");
            if (nd != null)
                FrameSize = XMLLib.NodeToInt32(nd);

            // Parameter is read last; its rebuild uses the decimation and frame size already
            // loaded above. Mean is the fallback for an unreadable value.
            nd = XMLLib.GetXmlNode(src, "Parameter");
            if (nd != null)
                Parameter = (EnumMathParameter)XMLLib.NodeToEnum(nd, EnumMathParameter.Mean);
        }
    }
}
