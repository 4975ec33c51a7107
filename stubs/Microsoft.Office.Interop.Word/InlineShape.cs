// Stand-in for Microsoft.Office.Interop.Word.InlineShape, a picture in the text of a Word document (Word is a host
// program, not served here). Only the members VBLibrary.MSWordLib calls: the size, in points, of the w:drawing.

using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public class InlineShape
    {
        internal const long EmuPerInch = 914400;
        private const float EmuPerPoint = 12700f;

        private readonly Drawing _Drawing;

        internal InlineShape(Drawing drawing)
        {
            _Drawing = drawing;
        }

        public float Width
        {
            set
            {
                long cx = (long)System.Math.Round(value * EmuPerPoint);
                _Drawing.Descendants<DW.Extent>().First().Cx = cx;
                _Drawing.Descendants<A.Extents>().First().Cx = cx;
            }
        }

        public float Height
        {
            set
            {
                long cy = (long)System.Math.Round(value * EmuPerPoint);
                _Drawing.Descendants<DW.Extent>().First().Cy = cy;
                _Drawing.Descendants<A.Extents>().First().Cy = cy;
            }
        }
    }
}
