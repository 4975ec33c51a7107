/*
 * Builds mono PCM WAV audio in memory. CreateWaveHeader writes the 44-byte RIFF header into a
 * stream sized for the data and leaves the position after it. The sine generators then append
 * samples through a second BinaryWriter on the same stream. CreateSinWave produces one tone and
 * CreateSinWaveSet the average of several; both scale a decibel volume and write signed 16-bit or
 * unsigned 8-bit samples. The returned stream is positioned at its end, so it must be rewound
 * before reading.
 */
using System;
using System.Media;
using System.IO;
using ValreNor.Properties;

namespace ValreNor
{

    public class SoundLib
    {
        ///<summary>
        /// Creates a byte array containing a wav header from the given parameters
        ///</summary>
        public static MemoryStream CreateWaveHeader(short iBitsPerSample, int iSampleRate, int iDataLength)
        {
            short iNumChannels = 1;
            // The capacity covers the header plus the data, so appending samples does not need to
            // grow the buffer.
            var headerStream = new MemoryStream(iDataLength + 44);
            var bw = new BinaryWriter(headerStream);
            headerStream.Position = 0;

            // BinaryWriter's default UTF-8 encoding writes these ASCII tags as one byte per
            // character.
            bw.Write(new[] { 'R', 'I', 'F', 'F' });
            // The RIFF chunk size is the file length minus the 8-byte tag and size field: 36
            // header bytes plus the data.
            bw.Write(iDataLength + 36);
            bw.Write(new[] { 'W', 'A', 'V', 'E' });
            bw.Write(new[] { 'f', 'm', 't', ' ' });

            bw.Write(16);  //размер занимаемый структурой формата PCMWAVEFORMAT (без GUID) = 16
            // Format tag 1 marks uncompressed PCM.
            bw.Write((short)1);
            bw.Write(iNumChannels);
            bw.Write(iSampleRate); //частота дискретизации
            // Byte rate, e.g. 44100 Hz at 16 bits mono gives 88200 bytes per second.
            bw.Write((iSampleRate * iBitsPerSample * iNumChannels / 8));
            bw.Write((short)(iNumChannels * iBitsPerSample / 8)); //выравнивание блока
            bw.Write(iBitsPerSample);

            bw.Write(new[] { 'd', 'a', 't', 'a' });
            // The data length is in bytes, not samples.
            bw.Write(iDataLength);

            return headerStream;
        }

        public static MemoryStream CreateSinWave(double dFreq, double dTime, double dVolumeIndB, short iBytsPerSample, int iSampleRate)
        {
            var iBitsPerSample = (short)(iBytsPerSample * 8);

            // Fractions of a sample are truncated: 0.5 s at 44100 Hz gives 22050 samples, and at 2
            // bytes each a data length of 44100.
            int iSampleCount = (int)(iSampleRate * dTime);
            var wavStream = CreateWaveHeader(iBitsPerSample, iSampleRate, (iBytsPerSample * iSampleCount));
            var bw = new BinaryWriter(wavStream);
            double dPeriod = 1.0 / iSampleRate;
            // The phase advances 2*pi*f/rate per sample; 1000 Hz at 8000 Hz gives pi/4, i.e. eight
            // samples per cycle.
            double dArgStep = 2 * System.Math.PI * dFreq * dPeriod;
            double dArg = 0.0;
            if (iBytsPerSample == 2)
            {
                // Volume in dB becomes a linear factor 10^(dB/20); 0 dB gives full scale 32767 and
                // -6 dB about 16422.
                var iAmplitude = (short)(Int16.MaxValue * System.Math.Pow(10, 0.05 * dVolumeIndB));

                for (int i = 0; i < iSampleCount; ++i)
                {
                    bw.Write(((short)(iAmplitude * System.Math.Sin(dArg))));
                    dArg += dArgStep;
                }
            }
            else
            {
                // One-byte samples are unsigned, so the signed sine is offset by 128; at 0 dB the
                // amplitude is 127 and samples span 1..255.
                var iAmplitude = (byte)(SByte.MaxValue * System.Math.Pow(10, 0.05 * dVolumeIndB));

                for (int i = 0; i < iSampleCount; ++i)
                {
                    bw.Write((byte)((int)(iAmplitude * System.Math.Sin(dArg)) + 128));
                    dArg += dArgStep;
                }
            }
            return wavStream;
        }

        public static MemoryStream CreateSinWaveSet(double[] dFreq, double dTime, double dVolumeIndB, short iBytsPerSample, int iSampleRate)
        {
            var iBitsPerSample = (short)(iBytsPerSample * 8);

            int iSampleCount = (int)(iSampleRate * dTime);
            var wavStream = CreateWaveHeader(iBitsPerSample, iSampleRate, (iBytsPerSample * iSampleCount));
            var bw = new BinaryWriter(wavStream);
            double dPeriod = 1.0 / iSampleRate;
            // This step leaves out the frequency: dArg grows as 2*pi*t, and SinSet multiplies it
            // by each frequency.
            double dArgStepCoef = 2 * System.Math.PI * dPeriod;
            double dArg = 0.0;
            if (iBytsPerSample == 2)
            {
                var iAmplitude = (short)(Int16.MaxValue * System.Math.Pow(10, 0.05 * dVolumeIndB));

                for (int i = 0; i < iSampleCount; ++i)
                {
                    bw.Write(((short)(iAmplitude * SinSet(dArg, dFreq))));
                    dArg += dArgStepCoef;
                }
            }
            else
            {
                var iAmplitude = (byte)(SByte.MaxValue * System.Math.Pow(10, 0.05 * dVolumeIndB));

                for (int i = 0; i < iSampleCount; ++i)
                {
                    bw.Write((byte)((int)(iAmplitude * SinSet(dArg, dFreq)) + 128));
                    dArg += dArgStepCoef;
                }
            }
            return wavStream;
        }

        /// <summary>
        /// Averages the sines, so a mix of several tones stays within -1..1 and the amplitude
        /// scaling in the callers still applies.
        /// </summary>
        protected static double SinSet(double dX, double[] dFreq)
        {
            double dY = 0;
            for (int i = 0; i < dFreq.Length; i++)
            {
                dY += System.Math.Sin(dFreq[i] * dX);
            }
            return dY / dFreq.Length;
        }
    }
}
