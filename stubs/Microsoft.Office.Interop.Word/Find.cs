// Stand-in for Microsoft.Office.Interop.Word.Find, Word's find and replace on a range (Word is a host program, not
// served here). Only the member VBLibrary.MSWordLib calls, done on the paragraphs of the .docx body.

using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public class Find
    {
        private readonly Range _Range;

        internal Find(Range range)
        {
            _Range = range;
        }

        /// <summary>With Replace = wdReplaceAll, replaces every occurrence of FindText by ReplaceWith; otherwise the
        /// range becomes the first occurrence. Returns whether FindText was found.</summary>
        public bool Execute(object FindText, object ReplaceWith = null, object Replace = null)
        {
            string findText = (string)FindText;
            Body body = _Range.Document.Package.MainDocumentPart.Document.Body;
            bool found = false;
            foreach (Paragraph paragraph in body.Descendants<Paragraph>().ToList())
            {
                TextMatch match = TextMatch.In(paragraph, findText, 0);
                if (match == null)
                    continue;
                if (!Equals(Replace, WdReplace.wdReplaceAll))
                {
                    _Range.Match = match;
                    return true;
                }
                string replaceWith = (string)ReplaceWith;
                for (; match != null; match = TextMatch.In(paragraph, findText, match.Index + replaceWith.Length))
                    match.Put(new Text(replaceWith));
                found = true;
            }
            return found;
        }
    }
}
