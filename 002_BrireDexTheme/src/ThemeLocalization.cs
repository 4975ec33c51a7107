/*
 * Holds one localizable sentence as a theme tree entry. Its constructors can copy an existing
 * entry's child nodes and can give the copy a new sentence.
 */
using Altalia.Globalization;
using ValreNor;

namespace BrireDex.Theme
{
    public class ThemeLocalization : BaseTreeNode
    {
        public LocalizSentence Sentence;

        public ThemeLocalization()
            : base(false)
        {
            Sentence = null;
        }

        public ThemeLocalization(LocalizSentence sentence)
            : base(false)
        {
            Sentence = sentence;
        }

        public ThemeLocalization(string language1, string translation1, params string[] other_translations)
            : this(new LocalizSentence(language1, translation1, other_translations))
        {
        }

        public ThemeLocalization(ThemeLocalization src)
            : this(src.Sentence)
        {
            // Each child of src is added under the same key as its Clone(). Sentence is taken from
            // src as it is, through the constructor chain.
            foreach (var n in src._Collection)
                Add(n.Key, (BaseTreeNode)n.Value.Clone());
        }

        public ThemeLocalization(ThemeLocalization src, string language1, string translation1, params string[] other_translations)
            : this(src)
        {
            Sentence = new LocalizSentence(language1, translation1, other_translations);
        }

        /// <summary>
        /// Returns defValue only when no sentence is set; otherwise the sentence supplies the
        /// translation.
        /// </summary>
        public string GetTranslation(string defValue)
        {
            if (Sentence == null) return defValue;   
            return Sentence.GetTranslation();
        }
    }
}
