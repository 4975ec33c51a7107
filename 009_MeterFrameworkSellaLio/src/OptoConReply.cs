/*
 * Parses one ASCII reply of the thermometer into two temperature readings and a validity flag.
 */
using ValreNor;
using System;
using System.Text;

namespace MeterFramework.SellaLio
{
    public class OptoConReply
    {
        private const int MinRawDataSize = 10;
        private string _TxtData;
        private static string[] _strSeparators = new string[] { "\r\n" };
        private static string[] _valSeparators = new string[] { " " };

        public void Parse(byte[] replay)
        {
            IsValid = false;
            T1 = float.NaN;
            T2 = float.NaN;

            // Replies under ten bytes are rejected, leaving T1 and T2 as NaN and IsValid false, as
            // for every early return below.
            if (replay == null || replay.Length < MinRawDataSize)
            {
                return;
            }
            try
            {

                _TxtData = ASCIIEncoding.ASCII.GetString(replay);

                // Trailing zero bytes from the fixed-size read decode to '\0' characters, so the
                // second line equals "*00" only when a CRLF follows it.
                var fs = _TxtData.Split(_strSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (fs.Length < 2)
                {
                    return;
                }
                if (fs[1] != "*00")
                {
                    return;
                }
                var ss = fs[0].Split(_valSeparators, StringSplitOptions.RemoveEmptyEntries);

                if (ss.Length < 3)
                {
                    return;
                }
                if (ss[0] != "#02")
                {
                    return;
                }
                try
                {
                    // Raw values are tenths of a degree: "#02 235 -12" gives T1 = 23.5 and T2 =
                    // -1.2. A token that fails to parse yields -50, but the reply still counts as
                    // valid.
                    T1 = float.Parse(ss[1]) * 0.1f;
                }
                catch (Exception)
                {
                    T1 = -50f;
                }
                try
                {
                    T2 = float.Parse(ss[2]) * 0.1f;
                }
                catch (Exception)
                {
                    T2 = -50f;
                }

            }
            catch (Exception e)
            {
                MessageLib.OutputException(e);
                return;
            }

            IsValid = true;
        }

        public float T1 { get; private set; }
        public float T2 { get; private set; }

        public bool IsValid { get; private set; }


    }
}
