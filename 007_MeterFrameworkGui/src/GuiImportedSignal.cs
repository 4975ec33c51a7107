using System;
using System.Collections.Generic;
using System.Drawing;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.Gui
{
	[System.Runtime.InteropServices.Guid("8AC92809-7550-4625-A291-359FB2223111")]
	public class GuiImportedSignal : GuiOutput
	{
        private CoreStaticSignal _coreSignal;

        /// <summary>
        /// Создает объект <see cref="CoreUnit"/> и настраивает команды графического интерфейса.
        /// </summary>
        /// <param name="measurement">
        /// Экземпляр <see cref="GuiMeasurement"/>, 
        /// к которому принадлежит объект <see cref="GuiImportedSignal"/>.
        /// </param>
        public GuiImportedSignal(GuiMeasurement measurement, CoreStaticSignal coreStaticSignal)
            : base(measurement, 0)
        {
            _ObjectType = "Сигнал (импортированный)";
            _Name = "Сигнал";

            this.Color = Color.LightBlue;

            // A null argument gets a fresh static signal. Either way this object owns it and
            // disposes it in Dispose, so a shared instance must not be passed in.
            _coreSignal = coreStaticSignal ?? new CoreStaticSignal(measurement.CoreScheme);

            // CoreUnit returns _coreSignal, so that field must be set first. Otherwise the
            // subscription below would dereference null.
            AddGuiCommands();

            // Обработчик изменения свойств сигнала.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }

        

        /// <summary>
        /// Создает объект <see cref="CoreUnit"/> и настраивает команды графического интерфейса.
        /// </summary>
        /// <param name="measurement">
        /// Экземпляр <see cref="GuiMeasurement"/>, 
        /// к которому принадлежит объект <see cref="GuiImportedSignal"/>.
        /// </param>
        public GuiImportedSignal(GuiMeasurement measurement)
            : this(measurement, null)
        {
        }

        #region Реализация IDisposable

        /// <summary>
        /// Освобождает все используемые ресурсы.
        /// </summary>
        /// <param name="disposing"><c>true</c>, если освобождаются управляемые ресурсы; 
        /// <c>false</c>, если освобождаются неуправляемые ресурсы.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribe before base disposal so no change event reaches a half-disposed object.
            if (disposing)
            {
                // Удаляем обработчики событий.
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            // The core signal is disposed only after base.Dispose, since the base may still reach
            // it through CoreUnit. Afterwards CoreUnit returns null.
            if (disposing)
            {
                _coreSignal.Dispose();
                _coreSignal = null;
            }
        }

        #endregion

        [System.ComponentModel.Browsable(false)]
        public override CoreUnit CoreUnit
		{
			get
			{ 
				return _coreSignal;
			}
		}

        /// <summary>
        /// Изменяет графическое изображение сигнала при активном сигнале.
        /// </summary>
        protected override IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                yield return _ActiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }

        /// <summary>
        /// Изменяет графическое изображение сигнала при неактивном сигнале.
        /// </summary>
        protected override IEnumerable<IconLayerPainter> InactiveIconLayers
        {
            get
            {
                yield return _InactiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }

        private void AddGuiCommands()
		{
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
		}

        /// <summary>
        /// These painters are static and shared by every imported signal, so changing one changes
        /// all icons.
        /// </summary>
        private static SymbolPainter _ActiveSymbolPainter = new SymbolPainter("#", Color.White, 16) { X = 0, Y = 0 };
        private static SymbolPainter _InactiveSymbolPainter = new SymbolPainter("#", Color.Gray, 16) { X = 0, Y = 0 };
	}
}
