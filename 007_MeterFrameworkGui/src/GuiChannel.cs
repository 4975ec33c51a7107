/*
 * Represents one numbered output channel of a parent GUI device. The constructor registers the
 * channel with its parent at its output index and labels its icon with the given id, drawn white
 * when active and gray when inactive. Zeroing averages the most recent signal samples, folds the
 * negated mean into the offset of the channel's linear transform and enables that transform. The
 * channel has no core unit of its own and reports its parent's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValreNor;
using ValreNor.Xml;
using Altalia.Signals;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Класс, представляющий базовый подкласс Gui-потомков GuiDevice:
    /// GuiChannel, реализующий каналы NavigationNet-совместимых датчиков
    /// </summary>
    [Guid("B3B21D8B-531B-41AF-B994-8DBE6293407E")]
    public class GuiChannel : GuiOutput
    {
        #region Поля
        /// <summary>
        /// These painters are per instance rather than static because each channel overwrites the
        /// "?" symbol with its own id in the constructor.
        /// </summary>
        private SymbolPainter _ActiveSymbolPainter = new SymbolPainter("?", Color.White);
        private SymbolPainter _InactiveSymbolPainter = new SymbolPainter("?", Color.Gray);
        #endregion

        #region Конструкторы и деструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="guiDevice">родительский устройство</param>
        /// <param name="outputIndex">Номер выхода</param>
        /// <param name="name">имя канала</param>
        /// <param name="id">обозначение канала на иконке</param>
        public GuiChannel(GuiUnit guiDevice, int outputIndex, string name, string id)
            : base(guiDevice.Measurement, outputIndex)
        {
            if (guiDevice == null)
                throw new ArgumentNullException("guiDevice");
            // A negative output index is rejected before the channel is registered with the
            // parent.
            if (outputIndex < 0)
                throw new ArgumentOutOfRangeException("outputIndex");

            _ActiveSymbolPainter.Symbol = id;
            _InactiveSymbolPainter.Symbol = id;

            _Name = name;
            // Adds this channel to the parent's children at outputIndex; by this point the symbol
            // and name are already assigned.
            guiDevice.AddChild(this, outputIndex);
        }

        /// <summary>
        /// Освобождение управляемых ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Свойства

        /// <summary>
        /// ядровой объект, соответствующий GUI объекту
        /// (в данном классе возвращает Parent.CoreUnit, т.к. канал не имеет определенного ядрового объекта)
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit
        {
            get { return Parent.CoreUnit; }
        }

        #region IconItem

        /// <summary>
        /// Layers are yielded in this order: the channel's id symbol, then the inherited border
        /// painter. The inactive set has the same order with the gray symbol.
        /// </summary>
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

        #endregion

        #region Инициализация нуля

        /// <summary>
        /// Установка нуля (с созданием линейного преобразования)
        /// </summary>
        /// <param name="lastPointsCount">Кол-во точек, усредняемых для нахождения смещения</param>
        public virtual void SetZeroInChannel(int lastPointsCount)
        {
            // When the transform is off, its coefficients are first reset to identity (A=1, B=0),
            // so values from an earlier setup don't enter the new offset. When it is already on,
            // the existing A and B are kept and the new correction is added on top.
            if (!LinearTransform.Enabled)
            {
                LinearTransform.A = 1;
                LinearTransform.B = 0;
            }

            // Requests above 10000 points are capped after a notice, so 50000 becomes 10000.
            if (lastPointsCount > 10000)
            {
                MessageLib.ShowMessageBox("Предупреждение", null, "Для установки нуля будет использовано 10000 последних остчетов сигнала", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, null);
                lastPointsCount = 10000;
            }

            float kt = SetZeroInChannel_GetKt();
            float avg = GetLastMeanValue(lastPointsCount);

            // With a mean of 2.5 and no inversion, kt=1 and B goes from 0 to -2.5. With Inversion
            // set, kt=-1 and B becomes +2.5. Repeated calls keep subtracting from the already
            // shifted B.
            LinearTransform.B -= (avg * kt);
            LinearTransform.Enabled = true;
        }

        /// <summary>
        /// Sign factor for the offset: -1 when Inversion is set, otherwise 1. It is virtual so that
        /// subclasses can return another factor.
        /// </summary>
        protected virtual float SetZeroInChannel_GetKt()
        {
            return (Inversion ? -1 : 1);
        }

        /// <summary>
        /// Получение среднего по выборке за последние точки
        /// </summary>
        /// <param name="lastPointsCount"></param>
        /// <returns></returns>
        private float GetLastMeanValue(int lastPointsCount)
        {
            // Takes the last lastPointsCount samples. If the signal holds fewer, reading starts at
            // 0: 15 points with a request of 21 gives startIndex 0.
            long startIndex = Signal.PointsCnt - lastPointsCount;
            if (startIndex < 0)
                startIndex = 0;

            DataSample[] samples = new DataSample[lastPointsCount];
            // A failed read yields 0, so zeroing then leaves B as it was, after any identity
            // reset.
            if (!Signal.GetTableData(startIndex, lastPointsCount, ref samples))
                return 0;

            // An empty result, for example from a request of 0 points, yields 0 instead of
            // dividing by the zero length.
            if (samples.Length < 1)
                return 0;

            float sum = samples.Sum((sample) => sample.Value);
            sum /= samples.Length;
            // A NaN mean, for instance from a NaN sample, is mapped to 0 so it never reaches
            // LinearTransform.B.
            if (float.IsNaN(sum))
                sum = 0;

            return sum;
        }

        /// <summary>
        /// Установка нуля (с созданием линейного преобразования)
        /// </summary>
        [Browsable(true)]
        [Localizable(true)]
        public virtual void SetZeroInChannel()
        {
            // The default zeroing averages the last 21 samples.
            SetZeroInChannel(21);
        }

        #endregion
    }
}
