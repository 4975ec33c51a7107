/*
 * CoreMathUnit builds one output signal by reading samples from an ICoreMathFunction, and it
 * reacts to core messages from upstream units. ProcessCoreMessage sets three flags (_DataReady,
 * _NewData, _NewPostProcData) and passes the message on. PrepareData reads those flags to choose
 * between a full rebuild and an append, then calls ProcessInputData, which copies samples into the
 * output in chunks of 128 through MF_Helper.FillData. _outputCount records how many samples the
 * output already holds, so an append resumes where the last fill stopped. The optional
 * DefUnitsGetter works out the output units from the units of the inputs whenever the inputs
 * report a units change.
 */
namespace MeterFramework.Core
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;

	[Guid("1B01775B-60A2-4E7C-BA07-483748B823DB")]
	public class CoreMathUnit : CoreUnit
	{
        private ICoreMathFunction _mathFunction;
        /// <summary>
        /// Count of samples already written to the output; it is reset to 0 only on a full rebuild
        /// (_NewData).
        /// </summary>
        private long _outputCount = 0;
        public DelegateDefUnitsGetter DefUnitsGetter;

		// ------------------------------------------------------------------
        public CoreMathUnit(CoreScheme scheme)
            : base(scheme)
		{
			DefaultInit();
		}

        // ------------------------------------------------------------------
		private void DefaultInit()
		{
		    SetInputsCount(1);
			SetOutputsCount(1);
		}

        // ------------------------------------------------------------------
        protected override void ProcessCoreMessage(EnumCoreMessage msg, CoreUnit source)
        {
            switch (msg)
            {
                case EnumCoreMessage.RangeChanged:
                    SendCoreMessage(msg);
                    break;

                case EnumCoreMessage.UnitsChanged:
                    UpdateDefUnits();
                    break;

                case EnumCoreMessage.NewData:
                    // NewData marks the output stale and asks for a full rebuild: ProcessInputData
                    // clears the signal and PrepareData resets the math function.
                    _DataReady = false;
                    _NewData = true;
                    _NewPostProcData = true;
                    SendCoreMessage(msg);
                    break;

                case EnumCoreMessage.AddData:
                    // AddData keeps the existing output and only appends, so the post-processing
                    // flag is cleared here unless a full rebuild from an earlier NewData is pending.
                    _DataReady = false;
                    if (!_NewData)
                        _NewPostProcData = false;
                    SendCoreMessage(msg);
                    break;

                case EnumCoreMessage.NewPostProcData:
                    _NewPostProcData = true;
                    // A post-processing change is passed downstream as NewData, so units further
                    // down rebuild completely.
                    SendCoreMessage(EnumCoreMessage.NewData);
                    break;

                default:
                    // Any message without a case here, including one added to the enum later,
                    // throws.
                    throw new ArgumentOutOfRangeException(nameof(msg));
            }
        }

        // ------------------------------------------------------------------
        public string DefUnits
        {
            // DefUnits reads and writes only the first output.
            get => Outputs[0].DefUnits;
            set => Outputs[0].DefUnits = value;
        }

        // ------------------------------------------------------------------
        private void UpdateDefUnits()
        {
            DelegateDefUnitsGetter getter = DefUnitsGetter;
            // Without a getter the units stay as they are when an upstream units change arrives.
            if (getter == null)
                return;
            // The getter receives one string per input, in input order.
            string[] inputUnits = Inputs.Select((input)=>input.SourceUnits).ToArray();
            DefUnits = getter(inputUnits);
        }

        // ------------------------------------------------------------------
        public ICoreMathFunction MathFunction
        {
            get => _mathFunction;
            set {
                _mathFunction = value;
                // Swapping the function is handled like a NewData message: the flags force a full
                // rebuild and the change is sent downstream.
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        // ------------------------------------------------------------------
        protected override void PrepareData()
        {
            if (!_DataReady)
            {
                // On a full rebuild with a function set, the function is reset so it starts again
                // from its first sample; in every other case, including an AddData append, only
                // the input caches are reset.
                if (_NewData && (MathFunction != null))
                {
                    MathFunction.Reset();
                }
                else
                {
                    Inputs.ResetCaches();
                }
                ProcessInputData();
            }
            base.PrepareData();
        }

        // ------------------------------------------------------------------
        public void ProcessInputData()
        {
            // here OUTPUT signal fills. INPUTS change state of MathFunction
            if (MathFunction == null)
            {
                // Without a function there is nothing to compute, so every output's data is
                // cleared.
                Outputs.ClearAllData();
                return;
            }
            var signal = Outputs[0].Signal;
            if (_NewData)
            {
                signal.Clear();
                // An append (_NewData false) keeps the existing samples and _outputCount, so
                // filling carries on from the next index.
                _outputCount = 0;
            }
            var buffer = new System.Collections.Generic.List<Altalia.Signals.DataSample>(128);
            bool b;
            do
            {
                // FillData returns false once the function has no more samples; the partial chunk
                // gathered before that is still added. Example: with 300 samples available, the
                // loop adds 128, 128, then 44 and stops, leaving _outputCount at 300.
                b = MF_Helper.FillData(MathFunction, buffer, _outputCount, 128);
                signal.Signal(0).AddSamples(buffer);
                _outputCount += buffer.Count;
            } while (b);
        }

        // ------------------------------------------------------------------
        public delegate string DelegateDefUnitsGetter(string[] inputUnits);
    }
}
