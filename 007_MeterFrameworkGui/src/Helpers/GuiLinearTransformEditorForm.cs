/*
 * Edits the two coefficients A and B of a linear transform, along with an on/off switch, in a
 * small settings window. InitSettings copies A and B into the text boxes and syncs the switch.
 * After that, each keystroke in a box is parsed straight back into A or B. The link label toggles
 * TransformEnabled, which greys out both boxes while the transform is off. Edits reach the owner
 * only through the base form's SettingsChanged and ApplySettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValreNor;
using BrireDex.Theme;
using MeterFramework.Core;

namespace MeterFramework.Gui.Helpers
{
	public partial class GuiLinearTransformEditorForm : SettingsEditorForm
	{

		private double _bakA = 0;
		private double _bakB = 0;
		private bool _transformEnabled;

		public GuiLinearTransformEditorForm()
		{
			InitializeComponent();
			AutoSaveSettings = false;
		}

		protected override bool InitSettings()
		{
			SetTextAValue();
			SetTextBValue();
			ApplyTransformEnabled();
			return true;
		}

		public double A { get; set; }
		public double B { get; set; }


		public bool TransformEnabled
		{
			get => _transformEnabled;
			set
			{
				_transformEnabled = value;
				ApplyTransformEnabled();
			}
		}

		#region TextBoxEventHandlers

		#region TextBoxDToEventHandlers

		/// <summary>
		/// Runs on every TextChanged. It clears the old error and then parses the text. On failure
		/// it shows the parser's message beside the box, leaves A at its last good value and skips
		/// SettingsChanged, so incomplete input never marks the settings as changed.
		/// </summary>
		private void ApplyTextAValue()
		{
			_errorProvider.SetError(_textA, "");
			try
			{
				A = FloatNumberFormatter.ToDouble(_textA.Text);
			}
			catch (Exception ex)
			{
				_errorProvider.SetError(_textA, ex.Message);
				return;
			}
			SettingsChanged();
		}

		private void ApplyTextBValue()
		{
			_errorProvider.SetError(_textB, "");
			try
			{
				B = FloatNumberFormatter.ToDouble(_textB.Text);
			}
			catch (Exception ex)
			{
				_errorProvider.SetError(_textB, ex.Message);
				return;
			}
			SettingsChanged();
		}

		#endregion

		private void ApplyTransformEnabled()
		{
			// The label names the action the next click performs, not the current state.
			_labelOnOff.Text = TransformEnabled ? "Выключить" : "Включить";
			_textA.Enabled = TransformEnabled;
			_textB.Enabled = TransformEnabled;
		}

		private void SetTextAValue()
		{
			_bakA = A;
			// Assigning Text raises TextChanged when the text differs, so the parse handler runs
			// and re-reads A from the formatted string.
			_textA.Text = FloatNumberFormatter.ToString(A, 8);
		}

		private void SetTextBValue()
		{
			_bakB = B;
			_textB.Text = FloatNumberFormatter.ToString(B, 8);
		}

		#endregion

		private void _textA_TextChanged(object sender, EventArgs e)
		{
			ApplyTextAValue();
		}

		private void _textB_TextChanged(object sender, EventArgs e)
		{
			ApplyTextBValue();
		}

		private void _labelOnOff_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Flipping the flag also refreshes the label and the boxes; the change is then
			// signalled and applied at once, without waiting for another edit.
			TransformEnabled = !TransformEnabled;
			SettingsChanged();
			ApplySettings();
		}

		protected override void ApplyTheme()
		{
			base.ApplyTheme();

			var foreColor = Theme.NodeByPath<ThemeColorV3>("ForeColor").Color;
			var textBoxColor = Theme.NodeByPath<ThemeColorV3>("TextBoxColor").Color;

			_textA.BackColor = textBoxColor;
			_textA.ForeColor = foreColor;
			_textB.BackColor = textBoxColor;
			_textB.ForeColor = foreColor;

			_labela.ForeColor = foreColor;
			_labelb.ForeColor = foreColor;
		}
	}
}
