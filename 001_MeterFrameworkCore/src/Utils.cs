/*
 * Static helpers for reading a Type or CLSID attribute from an XML node, filling arrays with
 * sampled sine waves in three numeric forms, measuring and adjusting color brightness, recoloring
 * a bitmap, and a list lookup that falls back to index 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MeterFramework.Core;
using ValreNor.Xml;
using System.Drawing;

namespace MeterFramework.Core
{
    public class Utils
    {
        public static string GetClassTypeFromXML(XmlNode sourceNode)
        {
            XmlAttribute AttrType = XMLLib.GetXmlAttribute(sourceNode, "Type");
            // A missing attribute gives null rather than an exception.
            if (AttrType == null)
            {
                return null;
            }
            else
            {
                return XMLLib.AttributeToString(AttrType);
            }
        }

        /// <summary>
        /// Extracted CLSID from Node attribute
        /// </summary>
        /// <param name="sourceNode">An XmlNode, CLSID attribute</param>
        /// <returns>Guid</returns>
        /// <exception cref="ValreNor.Xml.Exceptions.xml_bad_attribute_type"></exception>
        public static Guid GetCLSIDFromXML(System.Xml.XmlNode sourceNode)
        {
            XmlAttribute AttrCLSID = XMLLib.GetXmlAttribute(sourceNode, "CLSID");
            if (AttrCLSID == null)
            {
                // A missing attribute yields Guid.Empty. A present but unparsable one is left to
                // AttributeToGuid.
                return Guid.Empty;
            }
            else
            {
                return XMLLib.AttributeToGuid(AttrCLSID);
            }
        }

        public static void GenerateSin(double A, double period, double phase
            , double T0, double dt, int N
            , ref double[] times, ref float[] values
            )
        {
            if (times == null)
                times = new double[N];
            if (values == null)
                values = new float[N];

            // Arrays passed in are resized to exactly N. The caller's arrays are replaced when
            // their length differs, and both end with N samples.
            Array.Resize(ref times, N);
            Array.Resize(ref values, N);

            double curTime = T0;
            // The angular frequency comes from the period: period 0.02 gives w ≈ 314.16 rad per
            // time unit.
            double w = 2 * Math.PI / period;
            for (int i = 0; i < N; i++)
            {
                times[i] = curTime;
                values[i] = (float)(A * Math.Sin(w * curTime + phase));
                // Time accumulates by repeated addition, so sample i is at about T0 + i·dt.
                curTime += dt;
            }
        }

        /// <summary>
        /// Возвращает сигнал синуса c нулевым временем (аналогично EMU::Signal::CreateSinSignal(). Созранена для совместимости!
        /// </summary>
        public static void GenerateSin(double A, double period, double phase
           , double T0, double dt, int N
           , ref float[] values
           )
        {
            if (values == null)
                values = new float[N];

            Array.Resize(ref values, N);

            double curTime = T0;
            double w = 2 * Math.PI / period;
            for (int i = 0; i < N; i++)
            {
                values[i] = (float)(A * Math.Sin(w * curTime + phase));
                curTime += dt;
            }
        }

        /// <summary>
        /// Integer version centred on 32767: with A = 1000, a sine peak gives 33767 and a trough
        /// gives 31767.
        /// </summary>
        public static void GenerateSin(ushort A, double period, double phase
           , double T0, double dt, int N
           , ref ushort[] values
           )
        {
            if (values == null)
                values = new ushort[N];

            Array.Resize(ref values, N);

            double curTime = T0;
            double w = 2 * Math.PI / period;
            ushort midVal = 32767;
            for (int i = 0; i < N; i++)
            {
                values[i] = (ushort)((double)midVal + (double)A * Math.Sin(w * curTime + phase));
                curTime += dt;
            }
        }



        public static double GetBrightness(Color color)
        {
            // Returns a weighted luma from 0 to 1 using weights 0.299, 0.587 and 0.114. Pure white
            // gives 1 and pure green about 0.587.
            return (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
        }

        public static Color CorrectBrightness(Color color, double value)
        {
            int r, g, b;
            // value is a fraction of full scale added to each channel. Value 0.1 adds 25.5, so R =
            // 240 gives 265, which is clamped to 255 below; negative values darken. Alpha is
            // dropped, since FromArgb(r, g, b) yields an opaque color.
            r = (int)(color.R + (255.0 * value));
            g = (int)(color.G + (255.0 * value));
            b = (int)(color.B + (255.0 * value));

            r = Math.Max(Math.Min(r, 255), 0);
            g = Math.Max(Math.Min(g, 255), 0);
            b = Math.Max(Math.Min(b, 255), 0);

            return Color.FromArgb(r, g, b);
        }


        /// <summary>
        /// Вернет копию картинки, в которой произведена замена одного цвета на другой
        /// </summary>
        public static Bitmap ExchangeColors(Image sourceImage, Color sourceColor, Color destColor)
        {
            // Works on a copy, leaving sourceImage untouched. A pixel matches only when all four
            // of its ARGB components equal sourceColor's.
            Bitmap bmp = new Bitmap(sourceImage);
            Size m_size = bmp.Size;
            Color m_destcolor;
            int m_sourcecolorARGB = sourceColor.ToArgb();
            for (int di = 0; di < m_size.Height; di++)
            {
                for (int dj = 0; dj < m_size.Width; dj++)
                {
                    m_destcolor = bmp.GetPixel(dj, di);
                    if (m_destcolor.ToArgb() == m_sourcecolorARGB)
                    {
                        bmp.SetPixel(dj, di, destColor);
                    }
                }
            }
            return bmp;
        }

        public static int SafeIndexOf<T>(T value, List<T> listValues)
        {
            // A value absent from the list maps to index 0, the same as the first item.
            int index = listValues.IndexOf(value);
            if (index < 0)
            {
                index = 0;
            }
            return index;
        }
    }
}
