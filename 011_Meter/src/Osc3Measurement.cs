/*
 * Acts as a GUI measurement that fills its source and signal command lists and forwards
 * window-level hooks to Program.MainForm. It also imports recorder .dat files into new imported
 * signals. ImportPALTUS opens the file, and BaseHeader.Get reads the optional 14-byte trailer at
 * its end. The trailer's data type picks the strain path (8 channels of 24-bit values) or the
 * acceleration path (3 axes plus temperature). Each path rewinds the stream, parses fixed-size
 * records into timestamped samples, adds the signals as children and shows them on a new graph
 * panel. CorrectV separately removes a linear drift from a signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ValreNor;
using Altalia.Signals;
using MeterFramework.SellaLio;
using MeterFramework.Core;
using MeterFramework.Gui;

namespace Meter
{
    /// <summary>
    /// Construction always registers the GUI commands, so the factory methods below return
    /// instances whose menus are already populated.
    /// </summary>
    public class Osc3Measurement : GuiMeasurement
    {
        protected Osc3Measurement(string workSpace) : base(workSpace) { CreateGuiCommands(); }

        public static Osc3Measurement New(string workSpace) { return new Osc3Measurement(workSpace); }

        /// <summary>
        /// The template is applied after the constructor, so the commands exist before template
        /// content loads.
        /// </summary>
        public static Osc3Measurement NewByTemplate(string workSpace, string template)
        {
            var newMeas = new Osc3Measurement(workSpace);
            newMeas.OpenTemplate(template);
            return newMeas;
        }

        public static Osc3Measurement Open(string workSpace, string file)
        {
            var meas = new Osc3Measurement(workSpace);
            meas.OpenMeasurement(file);
            return meas;
        }

        private void CreateGuiCommands()
        {
            // The ?? fallbacks give an empty label when a resource string lookup returns null.
            Sources.Commands
                .Add(new GuiCmdAddDevice<GuiVirtualDevice>(this,
                    Properties.Resources.Osc3Measurement_CreateGuiCommands_AddVirtualDevice));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB362Alm2>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands_SellaLio2_Add_ADC_B362 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB363Alm2>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B363 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB384ADC>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B384 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB386ADC>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B386 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB391Termometer>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B391 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB380ADC>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B380 ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB361ADCI>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360I ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB360ADCS>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360S ?? ""));
            Sources.Commands.Add(new GuiCmdAddDevice<GuiB390Termometer>(this,
                Properties.Resources.Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B390 ?? ""));

            Signals.Commands.Add(new GuiCmdAction(this, "Импортировать данные регистратора (*.dat)...", ImportPALTUS));
        }

        /// <summary>
        /// These overrides hand the framework the application's single main window, its dock panel,
        /// the active graph and its properties panel.
        /// </summary>
        public override Form MainForm => Program.MainForm;

        public override WeifenLuo.WinFormsUI.Docking.DockPanel DockPanel => Program.MainForm.DockPanel;

        public override GuiGraph ActiveGraph => Program.MainForm.GetActiveGuiGraph();

        public override void ShowPropertiesPanel(Control source) { Program.MainForm.ShowPropertiesPanel(source); }

        private void ImportPALTUS(GuiMeasurement meas)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = "dat";
                dlg.Filter = "Binary files (*.dat)|*.dat|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.ShowHelp = false;
                dlg.Title = "Импортировать данные";
                dlg.ValidateNames = true;
                dlg.Multiselect = false;

                // A cancelled dialog returns before any file is opened.
                if (dlg.ShowDialog() != DialogResult.OK) return;

                try
                {
                    // FileShare.ReadWrite lets the file be read while another process still has it
                    // open for writing.
                    using (var fStream = File.Open(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var header = BaseHeader.Get(fStream);

                        // A null header means the file has no trailer signature, so it is read as
                        // acceleration data with built-in calibration. Any exception, including
                        // the short-read exception from BaseHeader.Get, is shown as an error
                        // dialog.
                        if (header == null)
                            ImportPALTUSAcceleration(meas, fStream, null);
                        else
                        {
                            if (header.DataType == 0x21) ImportPALTUSTenzo(meas, fStream, header);
                            else ImportPALTUSAcceleration(meas, fStream, header);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLib.ShowError("Ошибка", "Во время импорта данных произошла ошибка", ex, null);
                }
            }
        }

        private void ImportPALTUSTenzo(GuiMeasurement meas, FileStream fStream, BaseHeader header)
        {
            fStream.Seek(0, SeekOrigin.Begin);
            var imports = new GuiImportedSignal[8];
            for (var i = 0; i < imports.Length; i++) imports[i] = new GuiImportedSignal(meas);
            double t = 0;
            var s = header.StartTime;
            var ms = meas.StartTime;
            // Times are relative to the measurement start when that start is set, so imported
            // samples line up with existing ones.
            if (ms != default(DateTime)) t = (s - ms).TotalSeconds;

            // The read moves the stream past one leading byte if it is the 0x21 type marker; any
            // other first byte is put back by rewinding.
            if (fStream.ReadByte() != 0x21) fStream.Seek(0, SeekOrigin.Begin);

            var buffer = new byte[24];
            // Each 24-byte record holds 8 channels of 3 bytes; the loop stops at the first short
            // read, dropping a trailing fragment.
            while (fStream.Read(buffer, 0, 24) == 24)
            {
                for (var i = 0; i < imports.Length; i++)
                {
                    // The value is big-endian 24-bit unsigned; bytes 0x01, 0x02, 0x03 give
                    // 0x010203 = 66051.
                    var value = (buffer[i * 3] << 16) | (buffer[i * 3 + 1] << 8) | (buffer[i * 3 + 2] << 0);
                    imports[i].Signal.Signal().AddSamples(new DataSample(t, value));
                }

                // Consecutive records are 0.01 s apart.
                t += 0.01;
            }

            imports[0].Name = "Трос-1";
            imports[0].Color = System.Drawing.Color.Magenta;
            imports[1].Name = "Трос-2";
            imports[1].Color = System.Drawing.Color.Green;
            imports[2].Name = "Трос-3";
            imports[2].Color = System.Drawing.Color.Blue;
            imports[3].Name = "Трос-4";
            imports[3].Color = System.Drawing.Color.Red;
            imports[4].Name = "Трос-5";
            imports[4].Color = System.Drawing.Color.Black;
            imports[5].Name = "Трос-6";
            imports[5].Color = System.Drawing.Color.LightSkyBlue;
            imports[6].Name = "Трос-7";
            imports[6].Color = System.Drawing.Color.Brown;
            imports[7].Name = "Трос-8";
            imports[7].Color = System.Drawing.Color.DarkCyan;
            for (var i = 0; i < imports.Length; i++) Signals.AddChild(imports[i]);
            meas.ShowSignalsOnNewGraphPanel(imports);
        }

        public void CorrectV(GuiUnit sourceSignal)
        {
            // Only GuiOutput sources have a signal to correct; other units are ignored.
            var source = sourceSignal as GuiOutput;
            if (source == null) return;

            var dest = new GuiImportedSignal(this);
            dest.Name = source.Name + " кор.";
            dest.Color = source.Color;
            CorrectV(dest.Signal.Signal(), source.Signal.Signal());
            Signals.AddChild(dest);
        }

        /// <summary>
        /// Averages up to the first and last 50 samples, spreads their difference evenly over all
        /// points and subtracts it, so the end level is brought down to the start level. For
        /// example, pCount 1000, start mean 2 and end mean 12 give vc 0.01, so sample 500 is
        /// lowered by 5. A source with no points writes nothing.
        /// </summary>
        public void CorrectV(ISignalFreeTime dest, ISignalFreeTime src)
        {
            var cSource = new MF_CachedSignalWrapper(src);

            long pCount = cSource.PointsCount;
            double sF = 0.0;
            double sR = 0.0;
            var count = (int) Math.Min(50, pCount);
            for (var i = 0; i < count; i++) sF += cSource.GetSample(i).Value;
            for (var i = 0; i < count; i++) sR += cSource.GetSample(pCount - 1 - i).Value;
            sF /= count;
            sR /= count;
            var vc = (sR - sF) / pCount;

            var bufferSize = 128;
            var buffer = new List<DataSample>(bufferSize);
            for (var i = 0L; i < pCount; i++)
            {
                var d = cSource.GetSample(i);
                d.Value -= (float) vc * i;
                buffer.Add(d);
                // Samples are written in batches; a batch is flushed once it exceeds 128 items,
                // and the remainder is flushed after the loop.
                if (buffer.Count > bufferSize)
                {
                    dest.AddSamples(buffer);
                    buffer.Clear();
                }
            }

            if (buffer.Count > 0)
            {
                dest.AddSamples(buffer);
                buffer.Clear();
            }
        }

        private void ImportPALTUSAcceleration(GuiMeasurement meas, FileStream fStream, BaseHeader header)
        {
            fStream.Seek(0, SeekOrigin.Begin);
            var imports = new GuiImportedSignal[4];
            for (var i = 0; i < imports.Length; i++) imports[i] = new GuiImportedSignal(meas);
            // Indices 0–2 receive the three acceleration axes and index 3 the temperature.
            var importSignals = new ISignalFreeTime[]
                {imports[0].Signal.Signal(), imports[1].Signal.Signal(), imports[2].Signal.Signal(), imports[3].Signal.Signal()};

            double t = 0;
            var ms = meas.StartTime;
            if (ms != default(DateTime) && header != null) t = (header.StartTime - ms).TotalSeconds;

            // Default per-axis calibration (divisor and zero offset), used when the file has no
            // trailer or the calibration block cannot be read.
            var aSkX = new uint[] {4278, 4278, 4278};
            var aNuX = new uint[] {28618, 28618, 28618};

            if (header != null)
            {
                // The last 38 bytes are 24 bytes of calibration (two uint32 per axis: divisor,
                // then zero offset, in the machine's byte order) followed by the 14-byte trailer.
                var endBuffer = new byte[38];
                fStream.Seek(-38, SeekOrigin.End);
                if (fStream.Read(endBuffer, 0, endBuffer.Length) == endBuffer.Length)
                {
                    for (var i = 0; i < aSkX.Length; i++)
                    {
                        aSkX[i] = BitConverter.ToUInt32(endBuffer, i * 8);
                        aNuX[i] = BitConverter.ToUInt32(endBuffer, i * 8 + 4);
                    }
                }
            }

            fStream.Seek(0, SeekOrigin.Begin);
            var buffer = new byte[128];
            float? initv = null;
            const float vK = -0.008747429f;
            // Records are 128 bytes framed by 0xF0 0xF0 at the start and 0x0F at the end; the
            // first record without this framing ends the import, so the calibration block and
            // trailer are not parsed as data.
            while (fStream.Read(buffer, 0, buffer.Length) == buffer.Length)
            {
                if (buffer[0] != 0xF0 || buffer[1] != 0xF0 || buffer[buffer.Length - 1] != 0x0F) break;

                var buff = new List<DataSample>(20);
                // For example, buffer[2] = 50 and buffer[4] = 16 give 25 − 0.25 + 0 = 24.75.
                var temp = (float) ((buffer[2] >> 1) - 0.25 + (16 - buffer[4]) / 16.0);
                float dTemp = 0;
                // The first record's temperature is the reference. Later records use their
                // difference from it only when a trailer is present; otherwise dTemp stays 0 and
                // no temperature term is applied.
                if (!initv.HasValue)
                {
                    initv = temp;
                }
                else if (header != null)
                {
                    dTemp = temp - initv.Value;
                }

                // The single temperature reading is repeated for all 20 sample times so the T
                // signal shares the axes' time base.
                for (var i = 0; i < 20; i++) buff.Add(new DataSample(t + 0.001 * i, temp));
                importSignals[3].AddSamples(buff);
                for (var counter = 0; counter < 3; counter++)
                {
                    buff.Clear();
                    for (var i = 0; i < 20; i++)
                    {
                        // Samples are interleaved 6 bytes apart from offset 6 (x, y, z as
                        // big-endian 16-bit), so the last byte used is 125, inside the 0x0F frame
                        // byte.
                        var value = (buffer[6 + i * 6 + counter * 2] << 8) + buffer[6 + i * 6 + counter * 2 + 1];
                        double nu = aNuX[counter];
                        if (header != null && header.Version == 3) nu /= 3200;
                        // With value 32896, zero offset 28618 and divisor 4278, a = 4278 × 9.815 /
                        // 4278 = 9.815.
                        var a = (float) ((value - nu) * 9.815 / aSkX[counter]);
                        if (dTemp != 0.0f) a += vK * dTemp;
                        buff.Add(new DataSample(t + 0.001 * i, a));
                    }

                    importSignals[counter].AddSamples(buff);
                }

                // Each record spans 20 samples 1 ms apart, so the next record starts 0.02 s later.
                t += 0.02;
            }

            imports[0].Name = "ax";
            imports[0].Color = System.Drawing.Color.Magenta;
            imports[1].Name = "ay";
            imports[1].Color = System.Drawing.Color.Green;
            imports[2].Name = "az";
            imports[2].Color = System.Drawing.Color.Blue;
            imports[3].Name = "T";
            imports[3].Color = System.Drawing.Color.OrangeRed;
            for (var i = 0; i < imports.Length; i++) Signals.AddChild(imports[i]);
            meas.ShowSignalsOnNewGraphPanel(imports);
        }

        /// <summary>
        /// Fields decoded from the 14-byte trailer at the end of a recorder file.
        /// </summary>
        public class BaseHeader
        {
            public DateTime StartTime { get; private set; }

            public byte DataType { get; private set; }

            public byte SerialNum { get; private set; }

            public byte Version { get; private set; }

            /// <summary>
            /// Leaves the stream positioned at its end, so callers rewind before reading data.
            /// Returns null when bytes 10–13 are not 0x77, 0x88, 0x99, 0xAA.
            /// </summary>
            public static BaseHeader Get(FileStream fStream)
            {
                fStream.Seek(-14, SeekOrigin.End);
                var buffer = new byte[14];
                if (fStream.Read(buffer, 0, 14) != 14) throw new Exception("Файл невозможно прочитать (14 байт)");

                if (buffer[13] != 0xAA || buffer[12] != 0x99 || buffer[11] != 0x88 || buffer[10] != 0x77) return null;

                var header = new BaseHeader();
                header.Version = buffer[9];
                // The data type byte sits at offset 7 for versions 2 and 3 and at offset 8
                // otherwise.
                if (header.Version == 2 || header.Version == 3)
                    header.DataType = buffer[7];
                else
                    header.DataType = buffer[8];

                header.SerialNum = buffer[0];

                // The date and time are stored as single bytes, with the year counted from 2000.
                var year = buffer[6];
                var mon = buffer[5];
                var day = buffer[4];
                var h = buffer[1];
                var m = buffer[2];
                var s = buffer[3];
                try
                {
                    header.StartTime = new DateTime(year + 2000, mon, day, h, m, s);
                }
                catch (Exception)
                {
                    // An impossible date, such as month 0, falls back to the current time instead
                    // of failing the import.
                    header.StartTime = DateTime.Now;
                }

                return header;
            }
        }
    }
}
