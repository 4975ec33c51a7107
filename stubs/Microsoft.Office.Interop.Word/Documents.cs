// Stand-in for Microsoft.Office.Interop.Word.Documents, Word's collection of open documents (Word is a host program,
// not served here). Only the member VBLibrary.MSWordLib calls.

using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class Documents
    {
        private readonly Application _Application;
        internal readonly List<Document> Open = new List<Document>();

        internal Documents(Application application)
        {
            _Application = application;
        }

        /// <summary>Opens a new document holding a copy of the template file (.docx content, whatever its name);
        /// it becomes the active document.</summary>
        public Document Add(object Template)
        {
            Document document = new Document(_Application, (string)Template);
            Open.Add(document);
            _Application.ActiveDocument = document;
            return document;
        }
    }
}
