/*
 * A GUI output that holds a static snapshot of another signal. It wraps a core static signal,
 * either supplied or created on the measurement's core scheme. It subscribes to that unit's change
 * event in the constructor and unsubscribes in Dispose. Freeze copies the source output's core
 * data into the snapshot and derives its name and a darker colour from the source. A delete
 * command is added to its commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor.Drawing;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Замороженный сигнал
    /// </summary>
    [Guid("A2C15753-91BE-428B-A28E-715AE1785F12")]
    public class GuiFrozenSignal : GuiOutput
    {
        #region Поля

        /// <summary>
        /// ядровой сигнал
        /// </summary>
        private CoreStaticSignal _coreSignal;

        /// <summary>
        /// These painters are static and shared by every frozen signal because the "*" symbol never
        /// changes per instance. They are created with the extra argument 24 and an offset of Y=8.
        /// </summary>
        private static SymbolPainter _ActiveSymbolPainter = new SymbolPainter("*", Color.White, 24) { X = 0, Y = 8 };
        private static SymbolPainter _InactiveSymbolPainter = new SymbolPainter("*", Color.Gray, 24) { X = 0, Y = 8 };

        #endregion

        #region Конструктор
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="measurement">Ссылка на контейнер измерения</param>
        public GuiFrozenSignal(GuiMeasurement measurement, CoreStaticSignal coreStaticSignal)
            :base(measurement, 0)
        {
            //Параметры представления
            _ObjectType = "Замороженный сигнал";
            // Default name and colour until Freeze replaces them.
            _Name = "Сигнал";
            Color = Color.LightBlue;

            //Параметры метаданных
            _coreSignal = (coreStaticSignal != null) ? coreStaticSignal : new CoreStaticSignal(measurement.CoreScheme);

            AddGuiCommands();
            // The subscription comes after _coreSignal is assigned because CoreUnit returns that
            // field.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }

        /// <summary>
        /// Конструктор, предназначенный для создания GuiFrozenSignal средствами Xml-сериализации
        /// </summary>
        /// <param name="measurement"></param>
        public GuiFrozenSignal(GuiMeasurement measurement) : this(measurement, null)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Освобождение управляемых ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes while CoreUnit still returns _coreSignal. The core signal itself is
            // disposed and nulled only after the base disposal.
            if (disposing)
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;

            base.Dispose(disposing);

            if (disposing)
            {
                _coreSignal.Dispose();
                _coreSignal = null;
            }
        }

        /// <summary>
        /// Замораживание сигнала
        /// </summary>
        /// <param name="guiSignal">сигнал, который нужно заморозить</param>
        public void Freeze(GuiOutput guiSignal)
        {
            // The name becomes the source's name followed by "* ", so "U1" becomes "U1* ". The
            // colour is the source colour blended toward black with the amount 40.
            _Name = guiSignal.Name + "* ";
            Color = DrawLib.Blend(guiSignal.Color, Color.Black, 40);
            // Copies the source's core output into the static signal.
            _coreSignal.LoadData(guiSignal.CoreOutput);
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Соответствующий GUI сигнал ядровой сигнал
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit
        {
            get { return _coreSignal; }
        }

        protected override IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                yield return _ActiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }

        protected override IEnumerable<IconLayerPainter> InactiveIconLayers
        {
            get
            {
                yield return _InactiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }

        #endregion

        #region Команды

        private void AddGuiCommands()
        {
            //Удаление
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
        }

        #endregion

    }

}
