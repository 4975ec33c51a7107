/*
 * Holds a fixed table that maps each parameter type to a display name, a units string, and small
 * and large icons. The static constructor fills the list once, on first use of the type, and
 * stores the strings that GuiResources returns at that moment. Descriptors enumerates the table in
 * insertion order: NotDefined first, then the 17 measured parameters, then the optional
 * ThresholdTime entry. Descriptor looks up a single entry by type.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MeterFramework.Core;

namespace MeterFramework.Gui.Parameters
{
	public class ParameterDescriptor
	{
        #region Construction
        static ParameterDescriptor()
        {
            // Null units are stored as null, and readers of Units must handle that. Entries that
            // have units use the period text, the frequency text, or a degree sign for PhaseShift.
            _descriptors = new List<ParameterDescriptor>
            {
                new ParameterDescriptor(EnumParameterType.NotDefined, GuiResources.GuiMsgNotSet, null, GuiResources.NotDefined_20pt,
                                        GuiResources.NotDefined_32pt),
                new ParameterDescriptor(EnumParameterType.MinPeak, GuiResources.GuiParamPeakMin, null, GuiResources.MinPeak_20pt, 
                                        GuiResources.MinPeak_32pt),
                new ParameterDescriptor(EnumParameterType.MinPeakPos, GuiResources.GuiParamPeakMinPlace,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.MinPeakPos_20pt, GuiResources.MinPeakPos_32pt),
                new ParameterDescriptor(EnumParameterType.MaxPeak, GuiResources.GuiParamPeakMax, null, 
                                        GuiResources.MaxPeak_20pt, GuiResources.MaxPeak_32pt),
                new ParameterDescriptor(EnumParameterType.MaxPeakPos, GuiResources.GuiParamPeakMaxPlace,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.MaxPeakPos_20pt, GuiResources.MaxPeakPos_32pt),
                new ParameterDescriptor(EnumParameterType.Range, GuiResources.GuiParamPtp, null, 
                                        GuiResources.Range_20pt, GuiResources.Range_32pt),
                new ParameterDescriptor(EnumParameterType.Average, GuiResources.GuiParamMean, null, GuiResources.Average_20pt,
                                        GuiResources.Average_32pt),
                new ParameterDescriptor(EnumParameterType.StdDeviation, GuiResources.GuiParamDev, null, 
                                        GuiResources.StdDeviation_20pt, GuiResources.StdDeviation_32pt),
                new ParameterDescriptor(EnumParameterType.EffectiveValue, GuiResources.GuiParamRMS, null, 
                                        GuiResources.EffectiveValue_20pt, GuiResources.EffectiveValue_32pt),
                new ParameterDescriptor(EnumParameterType.Period, GuiResources.GuiParamPeriod,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.Period_20pt, GuiResources.Period_32pt),
                new ParameterDescriptor(EnumParameterType.Frequency, GuiResources.GuiParamFreq,
                                        GuiResources.GuiTimeBaseSettings_Freq, GuiResources.Frequency_20pt, GuiResources.Frequency_32pt),
                new ParameterDescriptor(EnumParameterType.RaiseTime, GuiResources.GuiParamRiseTime,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.RaiseTime_20pt, GuiResources.RaiseTime_32pt),
                new ParameterDescriptor(EnumParameterType.FallTime, GuiResources.GuiParamFallTime,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.FallTime_20pt, GuiResources.FallTime_32pt),
                new ParameterDescriptor(EnumParameterType.PositiveTime, GuiResources.GuiParamPulseDuration,
                                        GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.PositiveTime_20pt, GuiResources.PositiveTime_32pt),
                new ParameterDescriptor(EnumParameterType.PeriodsCount, GuiResources.GuiParamPulseQuant,
                                        null, GuiResources.PeriodsCount_20pt, GuiResources.PeriodsCount_32pt),
                new ParameterDescriptor(EnumParameterType.PhaseShift, GuiResources.GuiParamPhaseShift,
                                        "°", GuiResources.PhaseShift_20pt, GuiResources.PhaseShift_32pt),
                new ParameterDescriptor(EnumParameterType.Integral, GuiResources.GuiParamIntеgral, null, 
                                        GuiResources.Integral_20pt, GuiResources.Integral_32pt),
                new ParameterDescriptor(EnumParameterType.Energy, GuiResources.GuiParamPower, null, 
                                        GuiResources.Energy_20pt, GuiResources.Energy_32pt)
            };
            // The extra entry is added only if the view is Brinevex when this type is first used.
            // Later view changes do not add or remove it. Its name is a fixed string, and its
            // large icon is the not-defined one.
            if (GuiView.View == EnumGuiView.Brinevex)
            {
                _descriptors.Add(new ParameterDescriptor(EnumParameterType.ThresholdTime, "a>25",
                                       GuiResources.GuiTimeBaseSettings_Period_S, GuiResources.ag25_20pt,
                                       GuiResources.NotDefined_32pt));
            }

        }

		/// <summary>
		/// The small icon comes before the large one in the argument list, so swapping them at a
		/// call site compiles without error. The private setters leave each descriptor unchangeable
		/// after construction.
		/// </summary>
		public ParameterDescriptor(EnumParameterType type, string name, string units, Image small, Image large)
		{
			Type = type;
			Name= name;
			Units = units;
			LargeIcon = large;
			SmallIcon = small;
		}

        #endregion

        #region Properties
		public EnumParameterType Type { get; private set; }

		public string Name { get; private set; }

		public string Units {get; private set; }

		public Image LargeIcon {get; private set; }

		public Image SmallIcon {get; private set; }

        /// <summary>
        /// Descriptors returns this list itself, typed as IEnumerable, and does not make a copy.
        /// </summary>
        private static readonly List<ParameterDescriptor> _descriptors;

		public static IEnumerable<ParameterDescriptor> Descriptors 
        {
		    get
		    {
		        return _descriptors;
		    }
        }
        #endregion

		public static ParameterDescriptor Descriptor(EnumParameterType type)
		{
			// First throws InvalidOperationException when no entry matches, for example A25
			// outside the Brinevex view. If types repeat, the earliest entry wins.
			return _descriptors.First(d => d.Type == type);
		}
	}
}
