/*
 * Builds a colour picker from ColorPanel swatches laid out in a grid; when it is shown with
 * ShowDialog, a swatch click or an accepted full ColorDialog stores the choice in Color and closes
 * the form with OK, while the cancel button or Escape closes it with Cancel and leaves Color
 * unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.Controls
{
    /// <summary>
    /// Small colour picker: a palette of swatches (a click picks the colour and closes with OK) and
    /// a button for the full colour dialog.
    /// </summary>
    public class SimpleColorDialog : Form
    {
        private static readonly Color[] Palette =
        {
            Color.White, Color.Silver, Color.Gray, Color.DimGray, Color.Black, Color.Red, Color.DarkRed, Color.Orange,
            Color.Yellow, Color.Olive, Color.Lime, Color.Green, Color.Cyan, Color.Teal, Color.Blue, Color.Navy,
            Color.Magenta, Color.Purple, Color.Pink, Color.Brown, Color.Gold, Color.SkyBlue, Color.Violet, Color.Coral
        };
        private const int Columns = 8;
        private const int Cell = 22;

        public SimpleColorDialog()
        {
            Text = "Цвет";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            // Palette.Length / Columns counts only full rows, so the palette length is kept a
            // multiple of Columns: 24 colours give 184 by 104 pixels, three rows of 22 plus 38 for
            // buttons and margins.
            ClientSize = new Size(Columns * Cell + 8, (Palette.Length / Columns) * Cell + 38);
            for (int i = 0; i < Palette.Length; i++)
            {
                var panel = new ColorPanel
                {
                    Color = Palette[i],
                    ProcessMouseEvents = true,
                    Bounds = new Rectangle(4 + (i % Columns) * Cell, 4 + (i / Columns) * Cell, Cell, Cell)
                };
                panel.OnColorSelected += Panel_OnColorSelected;
                Controls.Add(panel);
            }
            var buttonMore = new Button { Text = "Другой...", Bounds = new Rectangle(4, ClientSize.Height - 30, 90, 25) };
            buttonMore.Click += ButtonMore_Click;
            var buttonCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(ClientSize.Width - 84, ClientSize.Height - 30, 80, 25) };
            Controls.Add(buttonMore);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
        }

        public Color Color { get; set; }

        private void Panel_OnColorSelected(object sender, EventArgs e)
        {
            Color = ((ColorPanel)sender).Color;
            DialogResult = DialogResult.OK;
        }

        private void ButtonMore_Click(object sender, EventArgs e)
        {
            // The full dialog starts from the current Color; cancelling it returns without setting
            // DialogResult, so the palette stays open.
            using (var dlg = new ColorDialog { Color = Color, FullOpen = true })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                Color = dlg.Color;
                DialogResult = DialogResult.OK;
            }
        }
    }
}
