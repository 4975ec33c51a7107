/*
 * Edits the formula of an IFormulaForm in an AvalonEdit editor with Lua highlighting, next to
 * three example tabs and a help tab filled from embedded resources. OK takes the formula from the
 * editor or the selected example and hands it to the provider, then test-evaluates it. On the
 * first error it highlights the reported line through LineColorizer and the dialog stays open. Any
 * edit removes that highlight.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Rendering;
using System.Xml;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    public partial class FormulaEditDialog : Window
    {
        /// <summary> Highlights the line that contains an error. </summary>
        class LineColorizer : DocumentColorizingTransformer
        {
            /// <summary>
            /// The one-based document line number to highlight, matching DocumentLine.LineNumber.
            /// </summary>
            public int Line { get; set; }

            protected override void ColorizeLine(DocumentLine line)
            {
                if (line.Length == 0)
                    return;
                if (line.LineNumber != this.Line)
                    return;
                ChangeLinePart(line.Offset, line.EndOffset, element => element.TextRunProperties.SetBackgroundBrush(Brushes.LightPink));
            }
        }

        private readonly LineColorizer lineColorizer;
        private readonly IFormulaForm waveform;

        /// <summary>
        /// This runs once, before the first instance is created. If the resource is missing, the
        /// exception surfaces as a TypeInitializationException and no dialog can be built.
        /// </summary>
        static FormulaEditDialog()
        {
            // Load our custom highlighting definition
            IHighlightingDefinition customHighlighting;
            using (Stream s = typeof(FormulaEditDialog).Assembly.GetManifestResourceStream("Altalia.Generator.Resources.lua.xshd"))
            {
                if (s == null)
                    throw new InvalidOperationException("Could not find embedded resource");
                using (XmlReader reader = new XmlTextReader(s))
                {
                    customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }
            // and register it in the HighlightingManager
            HighlightingManager.Instance.RegisterHighlighting("lua", new[] { ".lua" }, customHighlighting);
        }

        public FormulaEditDialog(IFormulaForm provider)
        {
            this.waveform = provider;

            // The colorizer is created before InitializeComponent and the Text assignment below,
            // because setting the editor text raises TextChanged, whose handler removes this
            // colorizer.
            lineColorizer = new LineColorizer();

            InitializeComponent();

            InitializeExamples();

            TextEditor.Text = waveform.GetFormula();
        }

        private static string GetTextFromResource(string name)
        {
            using (Stream s = typeof(FormulaEditDialog).Assembly.GetManifestResourceStream(name))
            {
                if (s == null)
                    throw new InvalidOperationException("Could not find embedded resource: " + name);
                using (StreamReader reader = new StreamReader(s))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private void InitializeExamples()
        {
            Example1.Text = GetTextFromResource(Properties.Resources.FormulaExample1);
            Example2.Text = GetTextFromResource(Properties.Resources.FormulaExample2);
            Example3.Text = GetTextFromResource(Properties.Resources.FormulaExample3);
            Help.Text = GetTextFromResource(Properties.Resources.FormulaHelp);
        }
        /// <summary> Applies the formula from the selected tab and checks it for errors. </summary>
        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            string formulaText = TextEditor.Text;
            int index = this.TabControl.SelectedIndex;

            // Tab 0 is the editor and tabs 1 to 3 are the examples. Any other index keeps the
            // editor text.
            switch (index)
            {
                case 1: formulaText = Example1.Text; break;
                case 2: formulaText = Example2.Text; break;
                case 3: formulaText = Example3.Text; break;
            }
            TabControl.SelectedIndex = 0;

            // The applied formula is copied into the editor and tab 0 is shown, so a highlighted
            // line refers to the text the user sees.
            TextEditor.Text = formulaText;
            waveform.SetFormula(formulaText);

            string error = null;
            // Evaluates at 0.0, 0.1 and so on up to 0.9, stopping at the first evaluation whose
            // error text differs from "no errors".
            for (int i = 0; i < 10; i++)
            {
                waveform.Evalute((double)i / 10.0, ref error);
                if (!error.Equals("no errors"))
                {
                    error = Regex.Split(error, "\\[string.*\\]\\:")[1];
                    int lineIndex = int.Parse(error.Split(':')[0]);
                    lineColorizer.Line = lineIndex;
                    TextEditor.TextArea.TextView.LineTransformers.Add(lineColorizer);
                    MessageBox.Show(this, error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // The dialog closes only when all ten evaluations report no error.
            Close();
        }

        /// <summary> Deactivation of error string on text change. </summary>
        private void TextEditor_OnTextChanged(object sender, EventArgs e)
        {
            TextEditor.TextArea.TextView.LineTransformers.Remove(lineColorizer);
        }
    }
}
