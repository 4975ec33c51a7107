/*
 * Shortens text with an ellipsis so it fits a width measured with TextRenderer, and offers a few
 * other string helpers. Compact binary-searches how many characters to keep and can trim at the
 * end, at the start or on both sides. It can also shorten only the directory part of a path and
 * cut only at word boundaries. The control overload measures against the control's display width.
 * The other helpers replace characters, parse newline-separated doubles and count line breaks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace ValreNor
{
    public static class StringLib
    {
        #region Режим замены строки
        /// <summary>
        /// Режим замены строки
        /// </summary>
        [Flags]
        public enum EllipsisFormat
        {
            /// <summary>
            /// Отсутствие замены строки
            /// </summary>
            None = 0,
            /// <summary>
            /// "Длинная строка..."
            /// </summary>
            End = 1,
            /// <summary>
            /// "...строка"
            /// </summary>
            Start = 2,
            /// <summary>
            /// "Длинная ...строка"
            /// </summary>
            Middle = 3,
            /// <summary>
            /// "C:\папка\...\файл.txt"
            /// </summary>
            Path = 4,
            /// <summary>
            /// Обрезать по словам
            /// </summary>
            Word = 8
        }
        #endregion

        /// <summary>
        /// Многоточие для обрезки текста
        /// </summary>
        public static readonly String EllipsisChars = "...";

        /// <summary>
        /// prevWord matches a partial word at the end of the examined range, and nextWord matches a
        /// word plus trailing separators from a start position; both serve Word trimming.
        /// </summary>
        static Regex prevWord = new Regex(@"\W*\w*$");
        static Regex nextWord = new Regex(@"\w*\W*");

        /// <summary>
        /// Заменить строку
        /// </summary>
        /// <param name="text">Обрезаемый текст</param>
        /// <param name="rect">Прямоугольник, описывающий область рисования</param>
        /// <param name="g">Графический контекст</param>
        /// <param name="font">Используемый шрифт</param>
        /// <param name="options">Параметры отображения</param>
        /// <returns>Обрезанный текст или тот же текст, если режим обрезки не задан, 
        /// если текст влезает в отведённую область или же в результате обрезки получится строка короче EllipsisChars.Length</returns>
        public static String Compact( String text, Rectangle rect, Graphics g, Font font, EllipsisFormat options )
        {
            if( String.IsNullOrEmpty( text ) )
                return text;

            // Middle equals End|Start, so text comes back unchanged when neither side is chosen,
            // including Path or Word alone.
            if( (options & EllipsisFormat.Middle) == 0 )
                return text;

            if( rect.IsEmpty )
                throw new ArgumentNullException( "rect" );
            if( g == null )
                throw new ArgumentNullException( "g" );
            if( font == null )
                throw new ArgumentNullException( "font" );

            // можно ли вписать текст в контрол?

            Size sz = TextRenderer.MeasureText( g, text, font );
            if( sz.Width <= rect.Width )
                return text;

            string root = "";
            string name = text;
            string par = "";
            bool isPath = (options & EllipsisFormat.Path) != 0;
            // In path mode only the directory part without its root is shortened; the root and
            // file name are put back around it.
            if( isPath )
            {
                root = Path.GetPathRoot( text );
                name = Path.GetDirectoryName( text ).Substring( root.Length );
                par = Path.GetFileName( text );
            }

            // режем по биссектрисе угла - находим максимумы сторон
            int offset = 0;
            int curlen = name.Length;
            String res = "";
            // curlen shrinks by half, rounding up, and newOffset is the number of kept characters
            // being tried; a fit raises offset and a miss leaves it. Example with 20 characters:
            // it tries 10, then 15 or 5, and so on until curlen is 1.
            while( curlen > 1 )
            {
                // половина от найденного участка
                curlen -= curlen / 2;

                int newOffset = offset + curlen;

                if( newOffset <= name.Length )
                {
                    int cut_pos = newOffset;
                    int cut_len = name.Length;
                    // With both bits set, newOffset - newOffset/2 characters stay at the start and
                    // newOffset/2 at the end; for example, newOffset 7 keeps 4 and 3.
                    if( (options & EllipsisFormat.Middle) == EllipsisFormat.Middle )
                    {	//Middle
                        cut_len -= newOffset / 2;
                        cut_pos -= newOffset / 2;
                    }
                    else if( (options & EllipsisFormat.Start) != 0 )
                    {	//Start
                        // Start keeps only the last newOffset characters.
                        cut_len -= newOffset;
                        cut_pos = 0;
                    }

                    //обрезка по словам
                    if( (options & EllipsisFormat.Word) != 0 )
                    {
                        // End steps cut_pos back over a partial word and Start pushes cut_len past
                        // the next word, so fewer than newOffset characters may remain.
                        if( (options & EllipsisFormat.End) != 0 )
                            cut_pos -= prevWord.Match( name, 0, cut_pos ).Length;
                        if( (options & EllipsisFormat.Start) != 0 )
                            cut_len += nextWord.Match( name, cut_len ).Length;
                    }

                    String str = name.Substring( 0, cut_pos ) + EllipsisChars + name.Substring( cut_len );
                    if( isPath )
                        str = Path.Combine( Path.Combine( root, str ), par );

                    sz = TextRenderer.MeasureText( g, str, font );
                    if( sz.Width <= rect.Width )
                    {
                        offset += curlen;
                        res = str;
                    }
                }
            }

            // попробовать вариант для экстремальных случаев
            if( offset == 0 )
            {
                // Nothing fitted: plain text collapses to the ellipsis alone. A path first tries
                // root plus ellipsis plus file name, then ellipsis plus file name, and a bare file
                // name is returned as is.
                if( !isPath )
                    return EllipsisChars;

                if( root.Length == 0 && name.Length == 0 )
                    return par;

                res = Path.Combine( Path.Combine( root, EllipsisChars ), par );
                sz = TextRenderer.MeasureText( g, res, font );
                if( sz.Width > rect.Width )
                    res = Path.Combine( EllipsisChars, par );
            }
            return res;
        }
        /// <summary>
        /// Заменить строку на ресунке
        /// </summary>
        /// <param name="text">Текст</param>
        /// <param name="ctrl">Контрол, на котором рисуется текст</param>
        /// <param name="options">Режим обрезки строки</param>
        /// <returns>Обрезанный текст</returns>
        public static String Compact( this String text, Control ctrl, EllipsisFormat options )
        {
            if( ctrl == null )
                throw new ArgumentNullException( "ctrl" );
            String buffer = null;

            using( Graphics g = ctrl.CreateGraphics() )
            {
                // The width available for text is the display rectangle less the horizontal
                // padding.
                Rectangle rect = ctrl.DisplayRectangle;
                rect.Width -= ctrl.Padding.Horizontal;
                buffer = StringLib.Compact( text, rect, g, ctrl.Font, options );
            }
            return buffer;
        }

        public static string Replace(string str, char[] srcChars, char destChar)
        {
            if (String.IsNullOrEmpty(str))
                return str;

            string dest = str;
            // Each source character is replaced in turn over the whole string.
            foreach (char ch in srcChars)
                dest = dest.Replace(ch, destChar);

            return dest;
        }

        public static Double[] ToDoubleArray(string data)
        {
            if( String.IsNullOrEmpty( data ) )
                throw new ArgumentNullException( "data" );

            // Trailing line breaks are stripped first so they add no empty item. Values parse with
            // the invariant culture, so lines "1.5" and "2" give [1.5, 2], while a blank line in
            // between fails to convert.
            var items = data.TrimEnd( '\r', '\n' ).Split( new string[] { "\r\n", "\n" }, StringSplitOptions.None );
            double[] result = new double[items.Length];
            for( int i = 0; i < result.Length; i++ )
                result[i] = Convert.ToDouble( items[i].Trim(), System.Globalization.CultureInfo.InvariantCulture );
            return result;
        }

        public static int CountLines( this string text )
        {
            int lineCount = 0;
            int i = -1;
            // Counts occurrences of Environment.NewLine, so a last line without a terminator is
            // not counted; an empty string gives 0.
            while( (i = text.IndexOf( Environment.NewLine, i + 1, StringComparison.Ordinal )) >= 0 )
                lineCount++;
            return lineCount;
        }
    }
}
