/*
 * Shows one output of the opto thermometer as a GUI channel. It keeps its parent GUI unit so it
 * can reach the core device's averaging size for its own output index, reports itself as always
 * enabled, and adds zero-setting and save-to-text commands.
 */
using System;
using System.Runtime.InteropServices;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Gui;

namespace MeterFramework.SellaLio
{
	/// <summary>
	/// SellaLio.dll: MeterFramework.SellaLio.GuiOptoConTermometerChannel
	/// </summary>
	[Guid("419EFA9B-1755-494A-B853-D3259639F85A")]
	public class GuiOptoConTermometerChannel : GuiChannel
	{
		private GuiOptoConTermometer		_GuiDevice;

		public GuiOptoConTermometerChannel(GuiOptoConTermometer adc, int outputIndex, string name, string id) : base(adc, outputIndex, name, id)
		{
			_GuiDevice = adc;
			AddGuiCommands();
			CoreUnit.OnCoreUnitChanged += this.CoreUnit_OnSettingsChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				CoreUnit.OnCoreUnitChanged -= this.CoreUnit_OnSettingsChanged;
			}

			base.Dispose(disposing);
		}

		public override bool Enabled
		{
			get
			{
				// The setter ignores its value, so the channel cannot be disabled.
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Reads and writes the core's AvgSize entry at this channel's output index; values are
		/// passed through MathLib.Bound with limits 1 and 100.
		/// </summary>
		public int AverageSize
		{
			get
			{
				return _GuiDevice.CoreDevice.AvgSize[this.OutputIndex];
			}
			set
			{
				_GuiDevice.CoreDevice.AvgSize[this.OutputIndex] = MathLib.Bound(value, 1, 100);
			}
		}

		private void AddGuiCommands()
		{
			_Commands.Add(new GuiCmdSetZeroInChannel(this));
			_Commands.Add(new SaveSignalToTxtFile(this));
		}
	}
}
