/*
 * Defines bit flags for signal kinds, where composite members OR single bits together so each
 * trait can be tested on its own.
 */
using System;

namespace Altalia.Signals;

/// <summary>
/// Defines all types of Signals
/// </summary>
[Flags]
public enum SignalType
{
    /// <summary>
    /// Zero, so HasFlag(Invalid) is true for every value.
    /// </summary>
    Invalid                             = 0,
    Memory                              = 1,
    FreeTime                            = 2,
    FixedFreq                           = 4,
    SingleValues                        = 8,
    ProbabilityRanges                   = 16,
    /// <summary>
    /// Equals 48, so a test for ProbabilityRanges also matches probability-sample types.
    /// </summary>
    ProbabilitySamples                  = 32                  | ProbabilityRanges,
    FreeTimeSingleValue                 = FreeTime            | SingleValues,
    FreeTimeProbVal                     = FreeTime            | ProbabilitySamples,
    /// <summary>
    /// 2 | 8 | 16 gives 26.
    /// </summary>
    FreeTimeSingleValueWithProbRanges   = FreeTime            | SingleValues        | ProbabilityRanges,
    FixedFreqSingleValueWithProbRanges  = FixedFreq           | SingleValues        | ProbabilityRanges,
    FixedFreqProbVal                    = FixedFreq           | ProbabilitySamples,
    UpperIndexer                        = 128,
}
