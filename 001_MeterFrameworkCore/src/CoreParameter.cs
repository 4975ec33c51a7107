/*
 * Computes one float measurement of a view's input signal, such as a peak, mean, period or phase
 * shift, by running an interval math function chosen by Type. Setting Type resizes the inputs and
 * rebuilds the function array, and the interval settings then push time bounds into every function
 * in that array. Each PrepareData pass resets the function, drains it and takes its last sample,
 * averaging recent results when averaging is active. Type, averaging count and interval settings
 * round-trip through XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using ValreNor;
using ValreNor.Xml;


using MeterFramework.Core.Helpers;
using MeterFramework.Core.MathFunctions;



namespace MeterFramework.Core {
    [Guid( "D1E9E325-F088-4F54-86DA-AC8BE29D9731" )]
    public class CoreParameter : CoreView {
        private static List<EnumMeasInterval> _MeasIntervals = new List<EnumMeasInterval> {
            EnumMeasInterval.WholeInterval,
            EnumMeasInterval.DefinedInterval,
            EnumMeasInterval.LastInterval
        };

        /// <summary>
        /// Groups the four interval settings below so callers and XML IO see them as one object;
        /// InitIntervalSettings fills it.
        /// </summary>
        private CoreIntervalSettings _IntervalSettings = new CoreIntervalSettings();
        private SettingsAsValue<int> _AveragingCountInOscMode;

        private SettingsAsListOfCodes<EnumMeasInterval> _MeasIntervalInOscMode;
        private SettingsAsValue<double> _LengthOfIntervalInLogMode;
        private SettingsAsValue<double> _BeginOfInterval;
        private SettingsAsValue<double> _EndOfInterval;
        /// <summary>
        /// True only when the averaging count exceeds 1 and the working mode isn't Continuous;
        /// recomputed whenever either of them changes.
        /// </summary>
        private bool _doAveraging;


        private EnumParameterType _type;

        /// <summary>
        /// Functions that receive interval bounds: usually one item equal to ParamFunction, four
        /// for PhaseShift, none when no type matches.
        /// </summary>
        private MF_IntervalMath[] _ParamFunctions = new MF_IntervalMath[0];
        /// <summary>
        /// ProcessInputData writes the Public side, Value reads the Protected side, and PrepareData
        /// calls Synchronize after computing.
        /// </summary>
        private BufferedValue<float> _value;

        private DateTime _lastTime = DateTime.Now;

        /// <summary>
        /// Recent results averaged by CalcMeanValue; its Size is set to the averaging count when
        /// averaging turns on.
        /// </summary>
        private readonly QueueCache<float> _lastValues = new QueueCache<float>();


        public CoreParameter( CoreScheme scheme ) : base( scheme ) {
            DefaultInit();
        }

        /// <summary>
        /// Detaches from the working-mode event added in DefaultInit so the scheme stops calling
        /// this parameter after disposal.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                Scheme.OnWorkingModeChanged -= Scheme_OnWorkingModeChanged;
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Starts with a NaN value, no function and one input; the interval settings are created
        /// before any Type change, since the Type setter reads their values.
        /// </summary>
        private void DefaultInit() {
            _value = new BufferedValue<float>( float.NaN );
            ParamFunction = null;
            SetInputsCount( 1 );
            InitAveragingCount();
            InitIntervalSettings();

            Scheme.OnWorkingModeChanged += Scheme_OnWorkingModeChanged;
        }

        #region настройки

        public ISettingsAsValue<int> AveragingCountInOscMode => _AveragingCountInOscMode;


        private void InitAveragingCount() {
            _AveragingCountInOscMode = new SettingsAsValue<int>( 1, 100 ) { Value = 1 };

            // Same rule as Scheme_OnWorkingModeChanged: count 5 outside Continuous mode turns
            // averaging on and sets the queue Size to 5, while count 1 or Continuous mode turns it
            // off and leaves the queue as it is.
            _AveragingCountInOscMode.OnChange += () => {
                _doAveraging = _AveragingCountInOscMode.Value > 1 && !( WorkingMode == EnumWorkingMode.Continuous );

                if( _doAveraging ) {
                    _lastValues.Size = _AveragingCountInOscMode.Value;
                }

                EmitOnCoreUnitChangedEvent( EnumCoreUnitChangeType.SettingsChanged );
            };
        }

        public ICoreIntervalSettings CurrentIntervalSettings => _IntervalSettings;


        private void InitIntervalSettings() {
            // Defaults: whole interval, length 1.0 for last-interval mode (allowed 0.5 to 600),
            // begin and end both 0.0 with no bounds.
            _MeasIntervalInOscMode = new SettingsAsListOfCodes<EnumMeasInterval>( _MeasIntervals )
                { Value = EnumMeasInterval.WholeInterval };
            _LengthOfIntervalInLogMode = new SettingsAsValue<double>( 0.5, 600.0 ) { Value = 1.0 };
            _BeginOfInterval = new SettingsAsValue<double>( double.NegativeInfinity, double.PositiveInfinity )
                { Value = 0.0 };
            _EndOfInterval = new SettingsAsValue<double>( double.NegativeInfinity, double.PositiveInfinity )
                { Value = 0.0 };

            _MeasIntervalInOscMode.OnChange += IntervalSettings_OnChange;
            _LengthOfIntervalInLogMode.OnChange += IntervalSettings_OnChange;
            _BeginOfInterval.OnChange += IntervalSettings_OnChange;
            _EndOfInterval.OnChange += IntervalSettings_OnChange;

            _IntervalSettings.MeasInterval = _MeasIntervalInOscMode;
            _IntervalSettings.BeginOfInterval = _BeginOfInterval;
            _IntervalSettings.EndOfInterval = _EndOfInterval;
            _IntervalSettings.LengthOfInterval = _LengthOfIntervalInLogMode;
        }


        /// <summary>
        /// A working-mode change can switch averaging on or off without touching the count, so the
        /// flag is recomputed here too.
        /// </summary>
        private void Scheme_OnWorkingModeChanged() {
            _doAveraging = _AveragingCountInOscMode.Value > 1 && !( WorkingMode == EnumWorkingMode.Continuous );

            if( _doAveraging ) {
                _lastValues.Size = _AveragingCountInOscMode.Value;
            }

            EmitOnCoreUnitChangedEvent( EnumCoreUnitChangeType.SettingsChanged );
        }

        /// <summary>
        /// Only DefinedInterval uses the stored begin and end; other modes open the interval to
        /// minus and plus infinity, and LastInterval narrows it later in PrepareData.
        /// </summary>
        private void IntervalSettings_OnChange() {
            if( _MeasIntervalInOscMode.Value != EnumMeasInterval.DefinedInterval ) {
                foreach( MF_IntervalMath mathFunc in _ParamFunctions ) {
                    mathFunc.Tbeg = double.NegativeInfinity;
                    mathFunc.Tend = double.PositiveInfinity;
                }
            }

            if( _MeasIntervalInOscMode.Value == EnumMeasInterval.DefinedInterval ) {
                foreach( MF_IntervalMath mathFunc in _ParamFunctions ) {
                    mathFunc.Tbeg = _BeginOfInterval.Value;
                    mathFunc.Tend = _EndOfInterval.Value;
                }
            }

            // Handles the bound change as a NewData message before reporting SettingsChanged.
            ProcessCoreMessage( EnumCoreMessage.NewData );
            EmitOnCoreUnitChangedEvent( EnumCoreUnitChangeType.SettingsChanged );
        }

        #endregion

        public EnumParameterType Type
        {
            get { return _type; }
            set {
                if( Type == value ) {
                    return;
                }

                _type = value;

                // Inputs are resized before ApplyParamFunction, which reads Inputs[1] for
                // PhaseShift; bounds are reapplied afterwards because the rebuilt functions
                // haven't received them yet.
                SetInputsCount( _type == EnumParameterType.PhaseShift ? 2 : 1 );
                ApplyParamFunction();
                IntervalSettings_OnChange();
            }
        }

        public ICoreMathFunction ParamFunction { get; set; }

        /// <summary>
        /// Builds new functions over the current input signal wrappers on every Type change, so old
        /// functions are dropped rather than reused.
        /// </summary>
        protected void ApplyParamFunction() {
            ICoreMathFunction f1 = Inputs[0].SignalWrapper;

            Array.Resize( ref _ParamFunctions, 1 );

            switch( _type ) {
                case EnumParameterType.MinPeak:
                    ParamFunction = _ParamFunctions[0] = new MF_Min( f1 );
                    break;

                case EnumParameterType.MinPeakPos:
                    ParamFunction = _ParamFunctions[0] = new MF_MinTime( f1 );
                    break;

                case EnumParameterType.MaxPeak:
                    ParamFunction = _ParamFunctions[0] = new MF_Max( f1 );
                    break;

                case EnumParameterType.MaxPeakPos:
                    ParamFunction = _ParamFunctions[0] = new MF_MaxTime( f1 );
                    break;

                case EnumParameterType.Range:
                    ParamFunction = _ParamFunctions[0] = new MF_Range( f1 );
                    break;

                case EnumParameterType.Average:
                    ParamFunction = _ParamFunctions[0] = new MF_Average( f1 );
                    break;

                case EnumParameterType.StdDeviation:
                    ParamFunction = _ParamFunctions[0] = new MF_StdDeviation( f1 );
                    break;

                case EnumParameterType.EffectiveValue:
                    ParamFunction = _ParamFunctions[0] = new MF_EffectiveValue( f1 );
                    break;

                case EnumParameterType.Period:
                    ParamFunction = _ParamFunctions[0] = new MF_PeriodParameter( f1 );
                    break;

                case EnumParameterType.Frequency:
                    ParamFunction = _ParamFunctions[0] = new MF_FrequencyParameter( f1 );
                    break;

                case EnumParameterType.RaiseTime:
                    ParamFunction = _ParamFunctions[0] = new MF_RaiseTimeParameter( f1 );
                    break;

                case EnumParameterType.FallTime:
                    ParamFunction = _ParamFunctions[0] = new MF_FallTimeParameter( f1 );
                    break;

                case EnumParameterType.PositiveTime:
                    ParamFunction = _ParamFunctions[0] = new MF_PositiveTimeParameter( f1 );
                    break;

                case EnumParameterType.PeriodsCount:
                    ParamFunction = _ParamFunctions[0] = new MF_PeriodsCountParameter( f1 );
                    break;

                case EnumParameterType.PhaseShift: {
                        // The four sub-functions live in _ParamFunctions so each gets the interval
                        // bounds; the combining MF_PhaseShift itself isn't in the array.
                        Array.Resize( ref _ParamFunctions, 4 );

                        ICoreMathFunction f2 = Inputs[1].SignalWrapper;

                        _ParamFunctions[0] = new MF_RaiseFrontPosParameter( f1 );
                        _ParamFunctions[1] = new MF_RaiseFrontPosParameter( f2 );
                        _ParamFunctions[2] = new MF_PeriodParameter( f1 );
                        _ParamFunctions[3] = new MF_PeriodParameter( f2 );

                        ParamFunction = new MF_PhaseShift(
                            _ParamFunctions[0],
                            _ParamFunctions[1],
                            _ParamFunctions[2],
                            _ParamFunctions[3] );

                        break;
                    }

                case EnumParameterType.Integral:
                    ParamFunction = _ParamFunctions[0] = new MF_Integral( f1 );
                    break;

                case EnumParameterType.Energy:
                    ParamFunction = _ParamFunctions[0] = new MF_Integral( f1 );
                    break;

                case EnumParameterType.ThresholdTime:
                    ParamFunction = _ParamFunctions[0] = new MF_ThresholdTime( f1 );
                    break;

                default:
                    // Any unlisted type leaves no function, so ProcessInputData reports NaN.
                    ParamFunction = null;
                    Array.Resize( ref _ParamFunctions, 0 );
                    break;
            }
        }

        private void ClearLastValues() {
            _lastValues.Clear();
        }

        /// <summary>
        /// Arithmetic mean of the stored results, NaN when empty; for example 2, 4 and 9 give 15 /
        /// 3 = 5.
        /// </summary>
        private float CalcMeanValue() {
            int count = _lastValues.Count;

            if( count == 0 ) {
                return float.NaN;
            }

            return _lastValues.Sum() / count;
        }

        public float Value => _value.Protected;

        protected override void PrepareData() {
            // On new data, or always in LastInterval mode where the window moves, the function is
            // reset; otherwise only the input caches are reset.
            if( ( _NewData || _MeasIntervalInOscMode.Value == EnumMeasInterval.LastInterval ) && ParamFunction != null ) {
                ParamFunction.Reset();
            } else {
                Inputs.ResetCaches();
            }

            if( _MeasIntervalInOscMode.Value == EnumMeasInterval.LastInterval ) {
                // The window ends at the newest input time: lastTime 10.0 with length 1.0 gives
                // Tbeg 9.0 and Tend 10.0, while NaN, as with no data, opens the interval fully.
                double lastTime = Inputs.GetLastTime();

                foreach( MF_IntervalMath mathFunc in _ParamFunctions ) {
                    if( double.IsNaN( lastTime ) ) {
                        mathFunc.Tbeg = double.NegativeInfinity;
                        mathFunc.Tend = double.PositiveInfinity;
                    } else {
                        mathFunc.Tbeg = lastTime - _LengthOfIntervalInLogMode.Value;
                        mathFunc.Tend = lastTime;
                    }
                }
            }

            ProcessInputData();
            base.PrepareData();
            _value.Synchronize();
        }

        public void ProcessInputData() {
            if( ParamFunction == null ) {
                _value.Public = float.NaN;
                return;
            }

            // Pulls samples in blocks of 128 until the function reports none left, so the whole
            // interval is processed before the result is read.
            while( ParamFunction.NextSamples( 128 ) > 0 ) {
            }

            if( ParamFunction.IsEmpty ) {
                _value.Public = float.NaN;
                return;
            }


            // The last produced sample is the parameter's result; after indices 0 to 4 it reads
            // index 4.
            float result = ParamFunction.GetSample( ParamFunction.NextLastIndex - 1 ).Value;

            // With averaging on, the published value is the mean of the queue including this
            // result rather than the result itself.
            if( _doAveraging ) {
                _lastValues.Enqueue( result );
                _value.Public = CalcMeanValue();
            } else {
                _value.Public = result;
            }
        }

        #region IO

        /// <summary>
        /// Writes type, averaging count and an IntervalSettings child after the base data, under
        /// the names LoadFromXml reads.
        /// </summary>
        public override void SaveToXml( XmlNode destNode ) {
            base.SaveToXml( destNode );

            destNode.AddXmlNode( "ParamType", Type );
            destNode.AddXmlNode( "AveragingCount", _AveragingCountInOscMode.Value );
            XmlNode signalNode = destNode.AddXmlNode( "IntervalSettings" );
            _IntervalSettings.SaveToXml( signalNode );
        }

        /// <summary>
        /// Each node is optional and a missing one keeps the current setting; values go through
        /// Type and the averaging setting so their change logic runs.
        /// </summary>
        public override void LoadFromXml( XmlNode sourceNode ) {
            base.LoadFromXml( sourceNode );
            XmlNode node = sourceNode.GetXmlNode( "ParamType" );
            if( node != null ) {
                Type = (EnumParameterType)node.NodeToEnum( EnumParameterType.NotDefined );
            }

            node = sourceNode.GetXmlNode( "AveragingCount" );
            if( node != null ) {
                _AveragingCountInOscMode.Value = node.NodeToInt32();
            }

            node = sourceNode.GetXmlNode( "IntervalSettings" );
            if( node != null ) {
                _IntervalSettings.LoadFromXml( node );
            }
        }

        #endregion
    }
}
