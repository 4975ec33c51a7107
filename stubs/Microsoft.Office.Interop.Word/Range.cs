// Stand-in for Microsoft.Office.Interop.Word.Range, a stretch of a Word document (Word is a host program, not served
// here). Only the member VBLibrary.MSWordLib calls: a range starts as the whole main text and becomes the text its
// Find finds.

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal readonly Document Document;

        /// <summary>The text this range stands on after a Find; null while it is the whole main text.</summary>
        internal TextMatch Match;

        internal Range(Document document)
        {
            Document = document;
            Find = new Find(this);
        }

        public Find Find { get; }
    }
}
