// Stand-in for Microsoft.Office.Interop.Word.InlineShapes, the pictures in the text of a Word document (Word is a
// host program, not served here). Only the member VBLibrary.MSWordLib calls: the picture goes into the .docx as an
// image part and an inline w:drawing.

using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public class InlineShapes
    {
        private readonly Document _Document;

        internal InlineShapes(Document document)
        {
            _Document = document;
        }

        /// <summary>Embeds the PNG file in the document in place of the range's text (the range a Find found), at the
        /// picture's own size.</summary>
        public InlineShape AddPicture(string FileName, object LinkToFile, object SaveWithDocument, object Range)
        {
            MainDocumentPart main = _Document.Package.MainDocumentPart;
            ImagePart imagePart = main.AddImagePart(ImagePartType.Png);
            using (FileStream stream = File.OpenRead(FileName))
                imagePart.FeedData(stream);

            long cx, cy;
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(FileName))
            {
                cx = (long)(image.Width * InlineShape.EmuPerInch / image.HorizontalResolution);
                cy = (long)(image.Height * InlineShape.EmuPerInch / image.VerticalResolution);
            }
            uint id = main.Document.Body.Descendants<DW.DocProperties>().Select(p => p.Id.Value).DefaultIfEmpty(0u).Max() + 1;

            W.Drawing drawing = new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.DocProperties { Id = id, Name = "Picture " + id },
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties { Id = 0U, Name = Path.GetFileName(FileName) },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip { Embed = main.GetIdOfPart(imagePart) },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(
                                        new A.Offset { X = 0L, Y = 0L },
                                        new A.Extents { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                        { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });

            ((Range)Range).Match.Put(drawing);
            return new InlineShape(drawing);
        }
    }
}
