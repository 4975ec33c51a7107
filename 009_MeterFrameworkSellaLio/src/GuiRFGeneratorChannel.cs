/*
 * A channel of the RF generator unit that is always enabled and adds two commands, one to set zero
 * and one to save its signal to a text file. It keeps its generator, subscribes to core-unit
 * changes when created and unsubscribes in Dispose.
 */
using System;
using System.Runtime.InteropServices;
using MeterFramework.Gui;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using Altalia.Signals;

namespace MeterFramework.SellaLio
{
    [Guid("0A7CE7FA-FBCB-42DC-BCAC-7B8A6739E32D")]
    public class GuiRFGeneratorChannel : GuiChannel
    {
        private GuiRFGenerator _GuiDevice;

        #region Конструкторы
        public GuiRFGeneratorChannel(GuiRFGenerator adc, int outputIndex, string name, string id)
            : base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
            AddGuiCommands();
            // Removed again in Dispose, but only when disposing is true.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }
            
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Always reports enabled, and any assigned value is ignored.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return true;
            }
            set
            {
                
            }
        }

        #region Действия

        private void AddGuiCommands()
        {
            _Commands.Add(new GuiCmdSetZeroInChannel(this));
            _Commands.Add(new SaveSignalToTxtFile(this));
        }
        #endregion
    }
}
