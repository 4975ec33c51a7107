/*
 * Decodes one fixed-length status reply from the RLC meter into typed display modes, flag bits and
 * scaled R, L, C, D and Q values. Parse is the only method. It clears IsValid and the five
 * measured values, then reads the frame by fixed byte positions and returns early on the first
 * byte it rejects. IsValid becomes true only when every check passes and no exception is thrown,
 * so callers should check it before reading the other properties.
 */
using System;
using System.Text;
using ValreNor;

namespace MeterFramework.SellaLio
{
    public class RLCMeterE722Reply
    {
        /// <summary>
        /// Each of these enums is cast straight from one frame byte, so its values are the byte
        /// codes that position holds; a byte outside the listed values still casts without error.
        /// </summary>
        public enum EnumDisplayValue : int
        {
            R = 82,
            L = 76,
            C = 67,
            Q = 81,
            D = 68,
        }

        public enum EnumMeasMode : int
        {
            Serial = 80,
            Parallel = 83
        }

        public enum EnumRangeMode : int
        {
            Auto = 65,
            Manual = 77
        }

        public enum EnumTestSignalFreq : int
        {
            Test_120Hz = 66,
            Test_1kHz = 65
        }

        public enum EnumProcessingMode : int
        {
            PresentValue = 82,
            MaximumValue = 77,
            MinimumValue = 73,
            MaxMinValue = 88,
            AverageValue = 65,
            Normal = 95
        }

        /// <summary>
        /// Frame length: positions 0 to 36 carry data, and 37 to 38 must be the CR LF terminator.
        /// </summary>
        private const int RawDataSize = 39;
        private byte[] _RawData = new byte[39];
        private string _TxtData;

        public void Parse(byte[] replay)
        {
            // Reset first so that a rejected frame leaves NaN rather than the previous reading;
            // the flag, mode and raw-string properties are not reset and keep whatever the last
            // completed step wrote.
            IsValid = false;
            R = float.NaN;
            L = float.NaN;
            C = float.NaN;
            Q = float.NaN;
            D = float.NaN;

            // A null array or any length other than 39 is rejected before anything is copied.
            if ((replay == null) || (replay.Length != RawDataSize))
            {
                return;
            }

            try
            {
                // frame kept in RAW buffer
                _RawData = new byte[RawDataSize];
                replay.CopyTo(_RawData, 0);

                // Valid frame end ?
                if ((_RawData[37] != 0x0D) || (_RawData[38] != 0x0A))
                {
                    return;
                }

                // Frame kept in text format
                _TxtData = Encoding.ASCII.GetString(_RawData);

                // Get Measuring mode, Frequency
                TestSignalFrequency = (EnumTestSignalFreq)_RawData[2];
                MeasMode = (EnumMeasMode)_RawData[3];
                RangeMode = (EnumRangeMode)_RawData[4];

                // Positions 27 to 36 are one-character flags. Each accepts its letter or '_', and
                // any other character ends the parse with IsValid false; positions 31 and 33 each
                // accept two letters.
                if (_TxtData[27] == 'S')
                {
                    IsSET = true;
                }
                else if (_TxtData[27] == '_')
                {
                    IsSET = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[28] == 'F')
                {
                    IsFUSE = true;
                }
                else if (_TxtData[28] == '_')
                {
                    IsFUSE = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[29] == 'H')
                {
                    IsHOLD = true;
                }
                else if (_TxtData[29] == '_')
                {
                    IsHOLD = false;
                }
                else
                {
                    return;
                }

                ProcessingMode = (EnumProcessingMode)_RawData[30];

                if ((_TxtData[31] == 'R') || (_TxtData[31] == 'S'))
                {
                    IsREL = true;
                }
                else if (_TxtData[31] == '_')
                {
                    IsREL = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[32] == 'L')
                {
                    IsLIMITS = true;
                }
                else if (_TxtData[32] == '_')
                {
                    IsLIMITS = false;
                }
                else
                {
                    return;
                }

                if ((_TxtData[33] == 'T') || (_TxtData[33] == 'S'))
                {
                    IsTOL = true;
                }
                else if (_TxtData[33] == '_')
                {
                    IsTOL = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[34] == 'B')
                {
                    IsLight = true;
                }
                else if (_TxtData[34] == '_')
                {
                    IsLight = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[35] == 'A')
                {
                    IsAdapter = true;
                }
                else if (_TxtData[35] == '_')
                {
                    IsAdapter = false;
                }
                else
                {
                    return;
                }

                if (_TxtData[36] == 'B')
                {
                    IsLowBattery = true;
                }
                else if (_TxtData[36] == '_')
                {
                    IsLowBattery = false;
                }
                else
                {
                    return;
                }

                // Parse main display
                MainDisplay = (EnumDisplayValue)_RawData[0];
                MainValue = Encoding.ASCII.GetString(_RawData, 5, 5); // NNNNN
                // A non-digit range character makes byte.Parse throw, which goes to the catch and
                // leaves IsValid false.
                MainValueRange = byte.Parse(new string(_TxtData[10], 1)); // R

                // The first main digit doubles as a status: '8' skips the main value and leaves it
                // NaN, '9' marks infinity, and '0' or '1' give a number.
                if ((_RawData[5] != '0') && (_RawData[5] != '1') && (_RawData[5] != '8') && (_RawData[5] != '9'))
                {
                    return;
                }

                if (_RawData[5] != '8')
                {
                    bool isInfinity = (_RawData[5] == '9');
                    if (MainDisplay == EnumDisplayValue.R)
                    {
                        // Example: "12345" with range 3 gives 12345 * 1e-3 * 10^3 = 12345, and
                        // with range 0 gives 12.345.
                        R = isInfinity ? float.PositiveInfinity : (float)(float.Parse(MainValue) * 1e-3 * Math.Pow(10, MainValueRange));
                    }
                    else if (MainDisplay == EnumDisplayValue.L)
                    {
                        // MainValueRange - 6 is computed as an int, so small ranges give negative
                        // exponents: "01000" with range 2 gives 1000 * 10^-4 = 0.1, and then 0.01
                        // at 1 kHz.
                        L = isInfinity ? float.PositiveInfinity : (float)(float.Parse(MainValue) * Math.Pow(10, MainValueRange - 6));
                        if (TestSignalFrequency == EnumTestSignalFreq.Test_1kHz)
                        {
                            L *= 0.1f;
                        }
                    }
                    else if (MainDisplay == EnumDisplayValue.C)
                    {
                        // Example: "01000" with range 2 gives 1000 * 1e-6 * 10^-4 = 1e-7, and a 1
                        // kHz test signal scales that by a further 0.1.
                        C = isInfinity ? float.PositiveInfinity : (float)(float.Parse(MainValue) * 1e-6 * Math.Pow(10, MainValueRange - 6));
                        if (TestSignalFrequency == EnumTestSignalFreq.Test_1kHz)
                        {
                            C *= 0.1f;
                        }
                    }
                    else
                    {
                        // Reached only when the first digit is not '8'; a main display other than
                        // R, L or C rejects the frame.
                        return;
                    }

                }

                // Parse second display
                SecondDisplay = (EnumDisplayValue)_RawData[1];
                SecondValue = Encoding.ASCII.GetString(_RawData, 11, 4); // NNNN
                SecondValueRange = byte.Parse(new string(_TxtData[15], 1)); // R

                // If second display is R
                if ((MainDisplay != EnumDisplayValue.R) && (SecondDisplay == EnumDisplayValue.R))
                {
                    // R is taken from the second display only when the main display is not R, so a
                    // main R reading is never overwritten. A range digit of 9 means infinity;
                    // otherwise "0470" with range 3 gives 470 * 10^0 = 470.
                    R = (SecondValueRange == 9) ? float.PositiveInfinity : (float)(float.Parse(SecondValue) * Math.Pow(10, SecondValueRange - 3));
                }

                // D and Q are computed for every accepted frame, whatever the displays show. Each
                // is its four digits times 10^-range; for example, "0123" with range 3 gives
                // 0.123, and a range digit of 9 gives infinity.
                DValue = Encoding.ASCII.GetString(_RawData, 17, 4); // NNNN
                QValue = Encoding.ASCII.GetString(_RawData, 22, 4); // NNNN
                DRange = byte.Parse(new string(_TxtData[21], 1)); // R
                QRange = byte.Parse(new string(_TxtData[26], 1)); // R

                // Calculate D, Q
                D = (DRange == 9) ? float.PositiveInfinity : (float)(float.Parse(DValue) * Math.Pow(10, -DRange));
                Q = (QRange == 9) ? float.PositiveInfinity : (float)(float.Parse(QValue) * Math.Pow(10, -QRange));
            }
            catch (Exception err)
            {
                // Any exception inside the parse, such as a FormatException from byte.Parse or
                // float.Parse, is passed to MessageLib.OutputException and leaves IsValid false.
                MessageLib.OutputException(err);
                return;
            }

            // Valid reply parsed
            IsValid = true;
        }

        /// <summary>
        /// Main display value type
        /// </summary>
        public EnumDisplayValue MainDisplay { get; private set; }

        /// <summary>
        /// Second display value type
        /// </summary>
        public EnumDisplayValue SecondDisplay { get; private set; }

        /// <summary>
        /// Test signal frequency
        /// </summary>
        public EnumTestSignalFreq TestSignalFrequency { get; private set; }

        /// <summary>
        /// Serial or parallel measuring mode
        /// </summary>
        public EnumMeasMode MeasMode { get; private set; }

        /// <summary>
        /// Mannual or Auto mode
        /// </summary>
        public EnumRangeMode RangeMode { get; private set; }

        /// <summary>
        /// Raw digit text as read from the frame: five characters for the main display and four
        /// each for the second display, D and Q. The matching Range properties hold the single
        /// digit that scales each one.
        /// </summary>
        public string MainValue { get; private set; }
        public string SecondValue { get; private set; }        
        public byte MainValueRange { get; private set; }
        public byte SecondValueRange { get; private set; }
        public string DValue { get; private set; }
        public string QValue { get; private set; }
        public byte DRange { get; private set; }
        public byte QRange { get; private set; }

        /// <summary>
        /// Each is NaN unless the current frame produced it: L and C come only from the main
        /// display, R can come from either display, and D and Q come from every accepted frame.
        /// </summary>
        public float D { get; private set; }
        public float Q { get; private set; }
        public float R { get; private set; }
        public float L { get; private set; }
        public float C { get; private set; }

        /// <summary>
        /// Flag states from positions 27 to 36; each keeps its earlier value when a frame is
        /// rejected before the parse reaches it.
        /// </summary>
        public bool IsLight { get; private set; }
        public bool IsAdapter { get; private set; }
        public bool IsLowBattery { get; private set; }
        public bool IsSET { get; private set; }
        public bool IsFUSE { get; private set; }
        public bool IsHOLD { get; private set; }
        public bool IsLIMITS { get; private set; }
        public bool IsREL { get; private set; }
        public bool IsTOL { get; private set; }

        /// <summary>
        /// Cast from byte 30 without a check against the listed values.
        /// </summary>
        public EnumProcessingMode ProcessingMode { get; set; }

        /// <summary>
        /// True only after a Parse in which every check passed; it is set to false at the start of
        /// each call.
        /// </summary>
        public bool IsValid { get; private set; }
    }
}
