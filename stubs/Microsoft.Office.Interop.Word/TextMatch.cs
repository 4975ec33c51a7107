// Part of the stand-in for Microsoft.Office.Interop.Word (Word is a host program, not served here): where a text
// stands in a .docx paragraph. Word splits a paragraph's text into runs at will, so a placeholder may span several
// w:t elements.

using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    internal sealed class TextMatch
    {
        /// <summary>Where the match starts in the paragraph's text.</summary>
        internal int Index;

        private List<Text> _Texts;
        private int _StartOffset;
        private int _EndOffset;

        /// <summary>The first occurrence of the text in the paragraph at or after the index; null if none.</summary>
        internal static TextMatch In(Paragraph paragraph, string text, int fromIndex)
        {
            List<Text> texts = paragraph.Descendants<Text>().ToList();
            int index = string.Concat(texts.Select(t => t.Text)).IndexOf(text, fromIndex, System.StringComparison.Ordinal);
            if (index < 0)
                return null;

            TextMatch match = new TextMatch { Index = index, _Texts = new List<Text>() };
            int start = 0;
            foreach (Text t in texts)
            {
                int end = start + t.Text.Length;
                if (end > index && start < index + text.Length)
                {
                    if (match._Texts.Count == 0)
                        match._StartOffset = index - start;
                    match._Texts.Add(t);
                    match._EndOffset = index + text.Length - start;
                }
                start = end;
            }
            return match;
        }

        /// <summary>Puts the content in place of the matched text, in the run where the match starts.</summary>
        internal void Put(OpenXmlElement content)
        {
            Text first = _Texts[0];
            Text last = _Texts[_Texts.Count - 1];
            string after = last.Text.Substring(_EndOffset);

            first.Text = first.Text.Substring(0, _StartOffset);
            first.Space = SpaceProcessingModeValues.Preserve;
            first.InsertAfterSelf(content);
            if (content is Text)
                ((Text)content).Space = SpaceProcessingModeValues.Preserve;

            foreach (Text t in _Texts.Skip(1))
                t.Text = "";
            if (first == last)
                content.InsertAfterSelf(new Text(after) { Space = SpaceProcessingModeValues.Preserve });
            else
            {
                last.Text = after;
                last.Space = SpaceProcessingModeValues.Preserve;
            }
        }
    }
}
