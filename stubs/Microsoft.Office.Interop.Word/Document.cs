// Stand-in for Microsoft.Office.Interop.Word.Document, a document open in Word (Word is a host program, not served
// here). Only the members VBLibrary.MSWordLib calls: the document is a .docx package in memory, edited with
// DocumentFormat.OpenXml.

using System.IO;
using DocumentFormat.OpenXml.Packaging;

namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        private readonly Application _Application;
        private readonly MemoryStream _Stream = new MemoryStream();
        internal readonly WordprocessingDocument Package;

        internal Document(Application application, string templateFile)
        {
            _Application = application;
            byte[] template = File.ReadAllBytes(templateFile);
            _Stream.Write(template, 0, template.Length);
            Package = WordprocessingDocument.Open(_Stream, true);
            InlineShapes = new InlineShapes(this);
        }

        /// <summary>The main text of the document.</summary>
        public Range Content
        {
            get { return new Range(this); }
        }

        public InlineShapes InlineShapes { get; }

        /// <summary>Writes the document to the file as .docx content.</summary>
        public void SaveAs2(object FileName)
        {
            Package.Save();
            File.WriteAllBytes((string)FileName, _Stream.ToArray());
        }

        /// <summary>Closes the document; changes not saved with SaveAs2 are dropped.</summary>
        public void Close(object SaveChanges)
        {
            Package.Dispose();
            _Application.Documents.Open.Remove(this);
            if (_Application.ActiveDocument == this)
                _Application.ActiveDocument = _Application.Documents.Open.Count > 0
                    ? _Application.Documents.Open[_Application.Documents.Open.Count - 1] : null;
        }
    }
}
