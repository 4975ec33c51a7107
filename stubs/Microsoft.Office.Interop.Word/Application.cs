// Stand-in for Microsoft.Office.Interop.Word.Application, Word's application object (Word is a host program, not
// served here). Only the members VBLibrary.MSWordLib calls; documents are .docx packages handled with
// DocumentFormat.OpenXml.

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        /// <summary>The open documents.</summary>
        public Documents Documents { get; }

        /// <summary>The document opened last that is still open.</summary>
        public Document ActiveDocument { get; internal set; }

        public float CentimetersToPoints(float Centimeters)
        {
            return Centimeters * 72f / 2.54f;
        }

        /// <summary>Closes every open document without saving it.</summary>
        public void Quit(object SaveChanges)
        {
            foreach (Document document in Documents.Open.ToArray())
                document.Close(SaveChanges);
        }
    }
}
