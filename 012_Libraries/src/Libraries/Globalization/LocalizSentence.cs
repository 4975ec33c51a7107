/*
 * Holds one sentence with its translations into several languages and serves the one chosen for
 * the current culture. The constructor normalizes each language to a two-letter code, stores the
 * codes in a sorted Set and keeps the translations in an array at the same indexes. It then
 * registers itself with LocalizationMan.Inst together with a callback. LocalizationMan invokes
 * that callback on each culture change, and also on registration if it is already initialized; the
 * callback picks the index that ToString and GetTranslation read. Equality and ordering compare
 * the cached hash first, then the languages and translations pair by pair, which lets
 * LocalizationMan keep sentences in a sorted list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Libraries.Cryptography;

namespace Libraries.Globalization
{
    public class LocalizSentence : IComparable<LocalizSentence>
    {
        public static string NonLocalizedTemplate = "<No localization>";
        /// <summary>
        /// Index into _languages and _translations of the translation returned; it stays 0, the
        /// first language in sorted order, until the culture callback has run.
        /// </summary>
        private int _curLang;
        private readonly Set<string> _languages;
        private readonly string[] _translations;
        /// <summary>
        /// Set by the culture callback; GetTranslation uses it to tell whether LocalizationMan has
        /// reached this sentence yet.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// Computed once in the constructor from languages and translations, which are assigned
        /// only there, so the cached value matches the contents.
        /// </summary>
        private int hashCode;

        /// <summary>
        /// Arguments are a first language and translation followed by further language/translation
        /// pairs, e.g. ("en", "Hello", "it", "Ciao").
        /// </summary>
        public LocalizSentence(string language1, string translation1, params string[] other_translations)
        {
            if (string.IsNullOrEmpty(language1) || string.IsNullOrEmpty(translation1))
                throw new ArgumentNullException();
            // A null or empty entry among the extra pairs is rejected just like the first pair.
            if (Array.Exists(other_translations, string.IsNullOrEmpty))
                throw new ArgumentNullException();
            // An odd count would leave a language without a translation; in the example above the
            // extra array has length 2.
            if (other_translations.Length%2 != 0) throw new ArgumentException();

            var langs = new List<string>(other_translations.Length/2 + 1);
            langs.Add(ToLanguageCode(language1));
            for (int i = 0; i < other_translations.Length; i += 2)
                langs.Add(ToLanguageCode(other_translations[i]));
            // Set sorts and removes duplicates, so a smaller count means two arguments normalized
            // to the same code, such as "en" and "EN-us".
            _languages = new Set<string>(langs);
            if (_languages.Count != langs.Count) throw new Exception("Duplicate translation for one language specified");
            // Translations are stored at the sorted position of their language, not in argument
            // order: for ("it","Ciao","en","Hello") the codes become ["en","it"], so "Hello" lands
            // at 0 and "Ciao" at 1.
            _translations = new string[_languages.Count];
            int p = _languages.IndexOf(ToLanguageCode(language1));
            if (p < 0) throw new Exception("Internal error");
            _translations[p] = translation1;
            for (int i = 0; i < other_translations.Length; i += 2)
            {
                p = _languages.IndexOf(ToLanguageCode(other_translations[i]));
                // A filled slot here would mean two pairs mapped to one index, which the duplicate
                // check above already excludes.
                if (p < 0 || _translations[p] != null) throw new Exception("Internal error");
                _translations[p] = other_translations[i + 1];
            }

            // The language hash seeds the translation hash, so both arrays feed the single cached
            // value.
            hashCode = HashCoder.GetHashCode(_languages);
            hashCode = HashCoder.GetHashCode(_translations, hashCode);

            // Registration comes last because LocalizationMan may call _OnCurrentCultureChange at
            // once, and that callback reads _languages.
            LocalizationMan.Inst.AddSentences(this, _OnCurrentCultureChange);
        }

        public override string ToString()
        {
            return _translations[_curLang];
        }

        public string GetTranslation()
        {
            // When running inside devenv.exe before any culture callback has reached this
            // sentence, calls LocalizationMan.Init with English, which runs the registered
            // callbacks.
            if (!_inited &&
                Application.ExecutablePath.EndsWith("\\devenv.exe", StringComparison.InvariantCultureIgnoreCase))
                LocalizationMan.Init("en");
            return _translations[_curLang];
        }

        private void _OnCurrentCultureChange(string newLang, Set<string> checkExistLang,
            ref List<LocalizSentence> sentencesWithoutTranslation)
        {
            // Chooses the index for newLang, falling back to English and then to index 0; e.g.
            // languages ["de","it"] with newLang "fr" yield 0, giving the German text.
            int lang = _languages.IndexOf(newLang);
            {
                if (lang < 0)
                    lang = _languages.IndexOf("en"); //if not found, try to find English translation
                if (lang < 0) lang = 0; //otherwise, just fall back to the first translation available
            }
            _curLang = lang;
            _inited = true;
            // The checked languages minus this sentence's languages are non-empty when any checked
            // language has no translation here; e.g. checked {en,it} against {en} leaves {it}, so
            // the sentence is reported.
            if ((checkExistLang - _languages).Count > 0)
            {
                sentencesWithoutTranslation.Add(this);
            }
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public override bool Equals(object a)
        {
            var b = a as LocalizSentence;
            if (b == null) return false;
            // Differing cached hashes prove inequality cheaply; equal hashes still need the
            // pairwise comparison.
            if (hashCode != b.hashCode) return false;
            if (_languages.Count != b._languages.Count) return false;
            for (int i = 0; i < _languages.Count; i++)
                if (_languages[i] != b._languages[i] || _translations[i] != b._translations[i]) return false;
            return true;
        }

        /// <summary>
        /// Orders by hash first, so the order is not alphabetical; it returns 0 exactly when Equals
        /// holds, which is what BinarySearch in LocalizationMan relies on.
        /// </summary>
        public int CompareTo(LocalizSentence other)
        {
            if (hashCode < other.hashCode) return -1;
            if (hashCode > other.hashCode) return 1;
            if (_languages.Count < other._languages.Count) return -1;
            if (_languages.Count > other._languages.Count) return 1;
            for (int i = 0; i < _languages.Count; i++)
            {
                int n = String.CompareOrdinal(_languages[i], other._languages[i]);
                if (n != 0) return n;
                n = String.CompareOrdinal(_translations[i], other._translations[i]);
                if (n != 0) return n;
            }
            return 0;
        }

        public static string ToLanguageCode(CultureInfo info)
        {
            return ToLanguageCode(info.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Trims spaces and hyphens from both ends, keeps at most two characters and lowercases: "
        /// EN-US" becomes "EN-US", then "EN", then "en".
        /// </summary>
        public static string ToLanguageCode(string langName)
        {
            langName = langName.Trim(" -".ToCharArray());
            if (langName.Length > 2) langName = langName.Substring(0, 2);
            return langName.ToLowerInvariant();
        }
    }
}
