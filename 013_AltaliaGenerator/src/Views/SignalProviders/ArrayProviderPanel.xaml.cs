/*
 * Lets the user load a text file of two-column numeric points and pick an interpolation mode for a
 * user-defined waveform, which the constructor creates through the waveform factory. The
 * constructor fills the Interpolate list and selects the waveform's current mode. The edit button
 * opens a file dialog and passes the chosen path to LoadFile, which parses the file, pushes both
 * columns into the waveform and shows the point count and file name. A successful load or an
 * interpolation change raises ValueChanged, and GetSignalProvider hands callers _waveform.Copy().
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Controls.Value;
using Altalia.Generator.Properties;
using Microsoft.Win32;

namespace Altalia.Generator.Views.SignalProviders
{
    public partial class ArrayProviderPanel : ISignalProviderControl
    {
        /// <summary>
        /// User-defined waveform owned by this panel; both the file loader and the interpolation
        /// handler write into it.
        /// </summary>
        private readonly GeneratorsLibrary.Interop.IArrayForm _waveform;

        public ArrayProviderPanel()
        {
            InitializeComponent();
            var wfact = new GeneratorsLibrary.Interop.WaveFormFactoryClass();
            _waveform = (GeneratorsLibrary.Interop.IArrayForm)wfact.Create(GeneratorsLibrary.Interop.WaveformType.UserDefined);

            //заполняем combobox Interpolate
            var listInterpolate = new List<InterpolateValue>();
            // Only enum values for which FactoryInterpolate returns an object are offered; a null
            // result leaves that value out of the list.
            foreach (GeneratorsLibrary.Interop.InterpolateType value in App.GetEnumValues<GeneratorsLibrary.Interop.InterpolateType>())
            {
                InterpolateValue val = InterpolateValue.FactoryInterpolate(value);
                if (val != null) listInterpolate.Add(val);
            }
            Interpolate.ItemsSource = listInterpolate;
            //устанавливаем выбранный Interpolate
            GeneratorsLibrary.Interop.InterpolateType tempInterpol = _waveform.GetInterpolate();
            // Picks the entry whose type equals the waveform's current interpolation; if none
            // matches, the combo box keeps no selection.
            foreach (InterpolateValue val in Interpolate.ItemsSource)
                if (val.GetInterpolateType() == tempInterpol)
                {
                    Interpolate.SelectedValue = val;
                    break;
                }
        }

        public void LoadSettings(Bundle bundle)
        {
        }

        public void SaveSettings(Bundle bundle)
        {
        }

        public GeneratorsLibrary.Interop.IWaveform GetSignalProvider()
        {
            return _waveform.Copy();
        }

        public UIElement GetControl()
        {
            return this;
        }

        private void ButtonEdit_OnClick(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Filter = $"CSV file|*.csv|TXT file|*.txt|All files|*.*" };
            var result = dlg.ShowDialog(Window.GetWindow(this));
            // Only a confirmed dialog starts a load; cancel or close gives false or null and
            // leaves the waveform as it was.
            if (result == true)
            {
                LoadFile(dlg.FileName);
            }
        }

        private void LoadFile(string fileName)
        {
            var arrP5 = new List<double> { };
            var arrP10 = new List<double> { };
            
            // The shown count is reset to 0 first, so it stays 0 if reading throws or no line
            // parses.
            CountPointArray.Text = $"{0}";
            var error = "";
            
            try
            {
                using (var streamReader = File.OpenText(fileName))
                {
                    // x is the 1-based number of the line just read, used in the error message.
                    var x = 0;
                    while (!streamReader.EndOfStream)
                    {
                        var xLine = streamReader.ReadLine();
                        x++;
                        if (xLine != null)
                        {
                            var x1 = 0.0;
                            var x2 = 0.0;

                            // Runs of spaces collapse to one so space-aligned columns split into
                            // two fields; the split also accepts ';' and tab. For example "1,5\t2"
                            // splits into "1,5" and "2", and after the comma becomes a dot they
                            // parse as 1.5 and 2.
                            xLine = Regex.Replace(xLine, "[ ]+", " ");
                            var arrXLine = xLine.Trim().Split(new[] {' ', ';', '\t'});
                            var errorPars = false;

                            // A line must split into exactly two fields; a blank line gives one
                            // empty field and leaves errorPars false.
                            if (arrXLine.Length == 2)
                            {
                                // errorPars ends up true only when both fields parse under the
                                // invariant culture.
                                errorPars = double.TryParse(arrXLine[0].Trim().Replace(",", "."), NumberStyles.Any,
                                                            CultureInfo.InvariantCulture, out x1);
                                errorPars &= double.TryParse(arrXLine[1].Trim().Replace(",", "."), NumberStyles.Any,
                                                             CultureInfo.InvariantCulture, out x2);
                            }

                            // The first bad line stops the load: both lists are cleared so no
                            // partial data reaches the waveform, and the message names the line
                            // number and its text.
                            if (!errorPars)
                            {
                                error = $"Ошибка в строке номер {x}.\n\"{xLine}\" \n";
                                arrP5.Clear();
                                arrP10.Clear();
                                break;
                            }

                            arrP5.Add(x1);
                            arrP10.Add(x2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening or reading the file is logged and shown, and the
                // method returns with the waveform unchanged.
                ApplicationLog.Warning("Failed to load file", ex);
                new ErrorDialog {Message = "Не удалось загрузить файл", Text = ex.ToString()}.ShowDialog();
                return;
            }

            //отображение View
            if (arrP5.Count < 1)
            {
                // Reached both after a parse error and for a file with no lines; in the second
                // case error is empty and only the separator hint is shown.
                MessageBox.Show($"{error}Проверьте знаки разделители.", Properties.Resources.MainWindow_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // From here both lists hold one entry per parsed line, the first column going to the
            // first array passed to SetPoint and the second column to the second array.
            CountPointArray.Text = $"{arrP5.Count}";

            //заполняем сигнал массивами
            _waveform.SetPoint(arrP5.ToArray(), arrP10.ToArray());
            FileBlock.Text = Path.GetFileName(fileName);

            OnValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Starts with an empty handler, so the event always has at least one subscriber when
        /// raised.
        /// </summary>
        public event EventHandler ValueChanged = (a, c) => { };

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        private void Interpolate_OnSelectionChanged_Selected(object sender, SelectionChangedEventArgs e)
        {
            // Writes the newly chosen interpolation into the waveform before notifying listeners.
            InterpolateValue val = (InterpolateValue) Interpolate.SelectedItem;
            _waveform.SetInterpolate(val.GetInterpolateType());
            OnValueChanged(EventArgs.Empty);
        }
    }
}
