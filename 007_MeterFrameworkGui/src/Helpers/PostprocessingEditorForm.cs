/*
 * Edits post-processing settings: either smoothing with an integer window or a low-pass filter
 * with a cutoff frequency in hertz, plus an on/off switch. The radio buttons are the only store of
 * the chosen type, while the window and the cutoff live in fields that Init copies into the
 * controls. Edits are committed only on Enter or when a field loses focus, and Esc restores the
 * stored value. A counter of consecutive Esc presses in the two fields decides whether the
 * form-level Esc handling runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValreNor;
using BrireDex.Theme;
using MeterFramework.Core;

namespace MeterFramework.Gui.Helpers
{
	public partial class PostprocessingEditorForm : SettingsEditorForm
	{
		public PostprocessingEditorForm()
		{
			InitializeComponent();
		}

		private int _Value;

		public string FcutUnits => "Гц";

		protected double _fcut = 50d;
		private const int N = 100000;
		public double Min => 0;
		public double Max => 100;
		private double _MaxFcut = 1000000;
		private double _MinFcut;
		private int _ESCpressCount;
		private bool _postEnabled;

		public int SmoothingWindow
		{
			get => _Value;
			set => _Value = value;
		}

		public double Fcut
		{
			get => _fcut;
			set => _fcut = value;
		}

		public EnumPostProcType PostProcType
		{
			// The getter treats anything other than a checked filter button as Smoothing; the
			// setter does nothing when the type already matches.
			get => _radioFilter.Checked ? EnumPostProcType.LPFilter : EnumPostProcType.Smoothing;
			set
			{
				if (value == PostProcType)
					return;
				_radioFilter.Checked = value == EnumPostProcType.LPFilter;
			}
		}

		private void EnableControls()
		{
			// Smoothing enables the window controls and disables the cutoff controls; the filter
			// does the reverse.
			var c = PostProcType == EnumPostProcType.Smoothing;
			_labelSmothPower.Enabled = c;
			_upDownSmoth.Enabled = c;
			_labelFcut.Enabled = !c;
			_textFcut.Enabled = !c;
			ApplyPostEnabled();
		}

		protected override bool InitSettings()
		{
			EnableControls();
			Init();
			return true;
		}

		protected void Init()
		{
			SetTextBoxValue();
			SetTextBoxFcut();
		}

		#region TexBoxFcutEventHandlers

		private void ApplyTextBoxFcut()
		{
			try
			{
				// Parses with the Гц unit. A parse failure is reported through MessageLib and the
				// box is restored from the last good _fcut. Values above _MaxFcut are clamped and
				// rewritten, so entering 2000000 stores 1000000.
				_fcut = FloatNumberFormatter.ToDouble(_textFcut.Text, FcutUnits);
			}
			catch (Exception ex)
			{
				MessageLib.OutputException(ex);
				SetTextBoxFcut();
				return;
			}
			if (_fcut > _MaxFcut)
			{
				_fcut = _MaxFcut;
				SetTextBoxFcut();
			}
			else if (_fcut < _MinFcut)
			{
				_fcut = _MinFcut;
				SetTextBoxFcut();
			}
			SettingsChanged();
		}

		private void SetTextBoxFcut()
		{
			_textFcut.Text = FloatNumberFormatter.ToString(_fcut, FcutUnits);
		}

		private void _TextBoxFcut_Leave(object sender, EventArgs e)
		{
			ApplyTextBoxFcut();
		}

		private void _TextBoxFcut_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter (13) commits and Esc (27) reverts and counts. Any other key resets the Esc
			// counter.
			if (e.KeyChar == 13)
				ApplyTextBoxFcut();
			else if (e.KeyChar == 27)
			{
				SetTextBoxFcut();
				_ESCpressCount++;
			}
			else
				_ESCpressCount = 0;
		}

		#endregion

		protected override bool OnESCKeyPress()
		{
			// While either field has focus and no Esc has been counted yet, this returns false
			// without calling the base handler. The counter rises with each Esc pressed in a field
			// and drops to zero on any other key.
			if (ActiveControl == _upDownSmoth || ActiveControl == _textFcut)
				if (_ESCpressCount < 1)
					return false;
			return base.OnESCKeyPress();
		}

		protected override bool OnENTERKeyPress()
		{
			// These fields commit on Enter in their own KeyPress handlers, so the base Enter
			// handling is not reached from them.
			if (ActiveControl == _upDownSmoth || ActiveControl == _textFcut)
				return false;
			return base.OnENTERKeyPress();
		}

		#region TexBoxValueEventHandlers

		private void ApplyTextBoxValue()
		{
			try
			{
				// The decimal-to-int cast truncates toward zero.
				_Value = (int)_upDownSmoth.Value;
			}
			catch (Exception ex)
			{
				MessageLib.OutputException(ex);
				SetTextBoxValue();
				return;
			}
			SettingsChanged();
		}

		private void SetTextBoxValue()
		{
			// NumericUpDown throws if _Value lies outside its Minimum..Maximum range.
			_upDownSmoth.Value = _Value;
		}

		private void _TextBoxValue_Leave(object sender, EventArgs e)
		{
			ApplyTextBoxValue();
		}

		private void _TextBoxValue_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == 13)
				ApplyTextBoxValue();
			else if (e.KeyChar == 27)
			{
				SetTextBoxValue();
				_ESCpressCount++;
			}
			else
				_ESCpressCount = 0;
		}

		#endregion

		protected override void ApplyTheme()
		{
			base.ApplyTheme();

			var foreColor = Theme.NodeByPath<ThemeColorV3>("ForeColor").Color;

			_labelSmothPower.ForeColor = foreColor;
			_labelFcut.ForeColor = foreColor;
			_upDownSmoth.ForeColor = foreColor;
			_upDownSmoth.BackColor = Theme.NodeByPath<ThemeColorV3>("TextBoxColor").Color;

			_textFcut.ForeColor = foreColor;
			_textFcut.BackColor = Theme.NodeByPath<ThemeColorV3>("TextBoxColor").Color;
		}

		private void _radioFilter_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
			SettingsChanged();
		}

		private void _labelOnOff_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The toggle refreshes the label, and the change is then signalled and applied at
			// once.
			PostEnabled = !PostEnabled;
			SettingsChanged();
			ApplySettings();
		}

		public bool PostEnabled
		{
			get => _postEnabled;
			set
			{
				_postEnabled = value;
				ApplyPostEnabled();
			}
		}

		private void ApplyPostEnabled()
		{
			// Only the label changes; the fields stay enabled whichever way the switch is set.
			_labelOnOff.Text = PostEnabled ? "Выключить" : "Включить";
		}
	}
}
