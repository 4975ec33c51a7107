using System;
using System.Diagnostics;
using System.Drawing;
using Altalia.DoubleBufferPanel;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Axes.XLabels
{
    /// <summary>
    /// Имеет сведения о подписе на Ox, заранее предрассчитанном в пикселах
    /// (в отличии от значений Ox в графике, которые представляются обычными doubl'ами)
    /// </summary>
    [DebuggerDisplay("{Row}:({Left},{Right}) {Caption}")]
    public class XLabelPixelated : IComparable<XLabelPixelated>
    {
        /// <summary>
        /// Объявление формата подписи
        /// </summary>
        private static readonly StringFormat _format = new StringFormat(
            StringFormatFlags.NoWrap);

        /// <summary>
        /// Подпись
        /// </summary>
        public readonly string Caption;

        /// <summary>
        /// Координата в пикселах левой границы
        /// </summary>
        public readonly int Left;

        /// <summary>
        /// Координата в пикселах правой границы
        /// </summary>
        public readonly int Right;

        /// <summary>
        /// Шрифт, которым предполагается рисовать подпись
        /// </summary>
        public FontDescr Font;

        /// <summary>
        /// Строка подписей
        /// </summary>
        public int Row;

        /// <summary>
        /// Кисть, которой предполагается рисовать подпись
        /// </summary>
        public PenDescr Pen;

        private readonly BrushDescrModif _brushModif = BrushDescrModif.CreateBrushFromPenModif();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="caption">Подпись</param>
        /// <param name="left">Координата в пикселах левой границы</param>
        /// <param name="right">Координата в пикселах правой границы</param>
        public XLabelPixelated(string caption, int left, int right)
        {
            Caption = caption;
            // Left and Right are normalised so that Left <= Right whichever order the caller
            // passes; Draw and CompareTo both rely on this.
            Left = Math.Min(left, right);
            Right = Math.Max(left, right);
        }

        private static FontDescr DefaultFont
        {
            get
            {
                return GraphControl.DefaultTheme.FindElementByID<ThemeFont>(GraphControlTheme.XAxisLabelsFontID).Info;
            }
        }

        private static PenDescr DefaultPen
        {
            get { return GraphControl.DefaultTheme.GetXAxisLabelColor(0).Info; }
        }

        /// <summary>
        /// Рисование подписи на оси
        /// </summary>
        /// <param name="g">Контекст вывода</param>
		/// <param name="clip">Параллелепипед клипирования</param>
		/// <param name="rect">Параллелепипед, в котором должнен быть вывелен элемент</param>
        public void Draw(DrawBuffer g, Rectangle clip, Rectangle rect)
        {
            int clipLeft = clip.Left;
            int clipRight = clip.Right;
            int barLeft = rect.Left;
            int barRight = rect.Right;
            int barTop = rect.Top;
            int barBottom = rect.Bottom;
            // The midpoint rounds down on odd sums, so the extra 1 moves it to the lower pixel:
            // top 10 and bottom 21 give 16.
            int centralRow = (barTop + barBottom + 1) / 2;

            FontDescr font = Font ?? DefaultFont;
            PenDescr pen = Pen ?? DefaultPen;
            BrushDescr brush = _brushModif.GetBrush(pen);

            //чёрточки с краёв подписи
            if (barLeft >= clipLeft)
                g.DrawLine(pen,
                    barLeft, barTop,
                    barLeft, barBottom);

            if (barRight <= clipRight)
                g.DrawLine(pen,
                    barRight, barTop,
                    barRight, barBottom);


            // проверим, что внутри параллелепипеда клипирования есть что-то, что можно нарисовать
            int textLeft = Math.Max(barLeft, clipLeft);
            int textRight = Math.Min(barRight, clipRight);
            int textWidth = textRight - textLeft;
            // With fewer than 2 visible pixels there is no room for text or a line, so only the
            // edge ticks above are drawn.
            if (textWidth < 2) return;

            //доступное место для рисования подписи
            float spaceWidth = barRight - barLeft - 1;

            //текст, подлежащий рисованию
            string str = "";

            //если места достаточно, чтобы напечатать хоть сколько-то букв
            if (spaceWidth >= 7)
                str = GetShortText(g, font, Caption, ref spaceWidth);

            //если места не достаточно, то рисуем только горизонтальную линию
            if (spaceWidth < 7)
            {
                g.DrawLine(pen,
                    barLeft, centralRow,
                    barRight, centralRow);
                return;
            }

            //число пикселей шрифта для отступа по краям от черты (для размещения текста)
            int halfOffset = (int)(spaceWidth / 2);

            //координаты на экране для размещения текста
            int xc = (barLeft + barRight) / 2;

            //вычисление координаты на экранне с учётом того, что маркер уже влез в клипированный параллелепипед
            if (xc < clipLeft + halfOffset)
                xc = Math.Min(clipLeft + halfOffset,
                    textRight - halfOffset);
            else if (xc > clipRight - halfOffset)
                xc = Math.Max(clipRight - halfOffset,
                    textLeft + halfOffset);


            // подготовка к печати текста
            int textBoundLeft = xc - halfOffset;
            int textBoundRight = xc + halfOffset;
            // _format is static and shared by every label, so its alignment is set again before
            // each draw.
            _format.Alignment = _format.LineAlignment = StringAlignment.Center;
            g.DrawString(str, font, brush,
                xc + 1, centralRow,
                _format);

            //горизонтальные линии с обеих сторон до подписи
            if (textLeft + 1 < textBoundLeft)
                g.DrawLine(pen,
                    textLeft + 1, centralRow,
                    textBoundLeft, centralRow);
            if (textRight - 1 > textBoundRight)
                g.DrawLine(pen,
                    textRight - 1, centralRow,
                    textBoundRight, centralRow);
        }

        /// <summary>
        /// Shortens text until its measured width is below textWidth and returns that measured
        /// width through textWidth. A limit of 0 or less accepts the text as it is.
        /// </summary>
        private static string GetShortText(DrawBuffer g, FontDescr font, string text, ref float textWidth)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            float maxTextWidth = textWidth;
            var dotsAddr = false;

            // Отбросим строки начиная с первого \r или \n.
            int index = text.IndexOfAny("\r\n".ToCharArray());
            if (index != -1)
            {
                // Only the first line is kept, and "..." marks that the rest was cut off.
                text = text.Substring(0, index) + "...";
                dotsAddr = true;
            }

            // Уменьшаем строку до умещения.
            for(;;)
            {
                if (string.IsNullOrEmpty(text))
                {
                    textWidth = 0;
                    break;
                }

                textWidth = g.MeasureString(text, font).Width;
                // Without the check on the limit, a non-positive limit would strip the text down
                // to an empty string.
                if (textWidth < maxTextWidth || maxTextWidth<=0) break;
                if(!dotsAddr)
                {
                    text += "...";
                    dotsAddr = true;
                }

                // The character just before the "..." suffix is removed, so "Hello..." becomes
                // "Hell...". Once fewer than 4 characters remain, characters go from the front and
                // the dots themselves are eaten.
                if (text.Length < 4)
                    text = text.Remove(0, 1);
                else
                    text = text.Remove(text.Length - 4, 1);
            }

            return text;
        }

        /// <summary>
        /// Выполняет сравнение подписи на оси с другой
        /// </summary>
        /// <param name="other">Другая подпись на оси</param>
        /// <returns>
        /// Отрицательное число, если эта подпись левее чем <paramref name="other"/>;
        /// 0, если подписи пересекаются;
        /// положительное число, если эта подпись правее чем <paramref name="other"/>.
        /// </returns>
        public int CompareTo(XLabelPixelated other)
        {
            // Labels are ordered by row first and by position second.
            int rowCmp = Row.CompareTo(other.Row);
            if (rowCmp != 0) return rowCmp;

            // Overlapping labels compare equal. Touching edges, where Left == other.Right, do not
            // count as overlap.
            if (Left >= other.Right) return 1;
            if (Right <= other.Left) return -1;

            return 0;
        }
        
        /// <summary>
        /// Создаёт поисковой шаблон подписи
        /// </summary>
        /// <param name="x">Положение, в пикселах</param>
        /// <param name="row">Строка подписей</param>
        /// <returns>Поисковой шаблон</returns>
        public static XLabelPixelated CreateSearchTemplate(int x, int row)
        {
            // The template has zero width at x, so it compares equal to any label in the row with
            // Left < x < Right. A label whose edge is exactly at x does not match.
            return new XLabelPixelated(null, x, x) { Row = row };
        }
    }
}
