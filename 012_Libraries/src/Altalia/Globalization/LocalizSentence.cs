using System;
using System.Collections.Generic;
using System.Linq;
using Altalia.Common;
using Altalia.Cryptography;
using System.Globalization;

namespace Altalia.Globalization
{
	/// <summary>
	/// A wrapper for sentences which subject to localization as well as an object which holds all possible translations of wrapped sentence.
	/// </summary>
	/// <example>
	/// <code>
	///	public class MyForm: System.Windows.Forms.Form
	/// {
	/// 	private static readonly LocalizSentence MyString = new LocalizSentence("en", "My Text", "ru", "Мой текст", "he", "טקסט שלי");
	///		private readonly TextBox _textBox = new TextBox();
	///		
	///		public MyForm()
	///		{
	///			Controls.Add(_textBox);
	///			LocalizationMan.OnCultureChanged += delegate { _textBox.Text = MyString.GetTranslation(); };
	///		}
	/// }
	/// </code>
	/// </example>
	public class LocalizSentence : IComparable<LocalizSentence>
	{
		/// <summary>
		/// This is a public mutable field that the code shown never reads.
		/// </summary>
		public static string NonLocalizedTemplate = "<No localization>";
		/// <summary>
		/// This is an index into _languages and _translations, not a language code. It stays 0, the
		/// first stored language, until the first callback.
		/// </summary>
		private int _curLang;
		private readonly Set<string> _languages;
		private readonly string[] _translations;
		private bool _inited;

		/// <summary>
		/// Inits a new instance of the <see cref="LocalizSentence"/> object for any number translations
		/// of one sentence to different languages.
		/// </summary>
		/// <param name="language1">First specified translated sentence language</param>
		/// <param name="translation1">First specified translated sentence</param>
		/// <param name="other_translations">
		/// Zero, second and subsequent translations
		/// which are pairs of language codes and a corresponded localized sentence representation.
		/// </param>
		/// <exception cref="ArgumentNullException">If any required argument was not specified</exception>
		/// <exception cref="ArgumentException">If supplied arguments differ in quantity</exception>
		/// <exception cref="Exception">If supplied arguments have ambiguous meaning</exception>
		public LocalizSentence(string language1, string translation1, params string[] other_translations)
		{
			if (string.IsNullOrEmpty(language1) || string.IsNullOrEmpty(translation1))
				throw new ArgumentNullException();
			if (other_translations.Any(string.IsNullOrEmpty))
				throw new ArgumentNullException();
			if (other_translations.Length % 2 != 0)
				throw new ArgumentException();

			List<string> languages = new List<string>(other_translations.Length / 2 + 1);

			languages.Add(ToLanguageCode(language1));
			for (int i = 0; i < other_translations.Length; i += 2)
			{
				languages.Add(ToLanguageCode(other_translations[i]));
			}

			// Used alongside IndexOf below, which assumes Set keeps a stable index order that
			// _translations can mirror.
			_languages = new Set<string>(languages);
			// Codes are compared after normalization, so "en" and "en-GB" collide and throw here.
			if (_languages.Count != languages.Count)
				throw new Exception("Duplicate translation for one language specified");

			_translations = new string[_languages.Count];

			// The translations are stored by the set's index rather than by argument order, so
			// Equals and CompareTo compare positions within the set.
			int index = _languages.IndexOf(ToLanguageCode(language1));

			if (index < 0)
				throw new Exception("Internal error");

			_translations[index] = translation1;

			for (int i = 0; i < other_translations.Length; i += 2)
			{
				index = _languages.IndexOf(ToLanguageCode(other_translations[i]));
				// A slot that is already filled would mean two arguments mapped to the same index,
				// which the duplicate check above should already exclude.
				if (index < 0 || _translations[index] != null)
					throw new Exception("Internal error");

				_translations[index] = other_translations[i + 1];
			}

			// Computed once, since the languages and translations are never changed after
			// construction. Equals and CompareTo compare this value first.
			hashCode = HashCoder.GetHashCode(_languages);
			hashCode = HashCoder.GetHashCode(_translations, hashCode);

			// Registration happens last, so the callback never sees a partly built sentence. The
			// manager keeps this instance alive for as long as it exists.
			LocalizationMan.Inst.AddSentences(this, _OnCurrentCultureChange);
		}

		/// <summary>
		/// Gets a translation of a sentence by the current language code from the original language tag.
		/// </summary>
		/// <returns>A string representation of the current language</returns>
		public override string ToString()
		{
			return _translations[_curLang];
		}

		/// <summary>
		/// Gets an exact translation of a sentence by the current language code from the original language tag.
		/// </summary>
		/// <returns>A string representation of the current language</returns>
		/// <remarks>
		/// "Exact" term here means that a translation cannot be "crippled" e. g. by concatenating before or after a string spaces symbols.
		/// </remarks>
		public string GetTranslation()
		{
			// Only before the first language assignment, and only inside the designer host
			// process, is an English Init forced so that text shows at design time.
			if (!_inited && System.Windows.Forms.Application.ExecutablePath.EndsWith("\\devenv.exe", StringComparison.InvariantCultureIgnoreCase)
				)
			{	// This is a support of legacy Windows.Forms applications only: we assume that we need a developing sentences to be shown instead of an empty string
				LocalizationMan.Init("en");
			}

			return _translations[_curLang];
		}

		private void _OnCurrentCultureChange(string newLang, Set<string> checkExistLang, ref List<LocalizSentence> sentencesWithoutTranslation)
		{
			// Fallback order is the requested language, then "en", then the first stored language.
			// For example, "fr" with {ru, en} gives "en", and "fr" with {ru, he} gives "ru".
			int i = _languages.IndexOf(newLang);
			if (i < 0)
				i = _languages.IndexOf("en");
			if (i < 0)
				i = 0;
			_curLang = i;
			_inited = true;

			// The set difference checks every check language, not only the current one; any
			// language left over marks this sentence as incomplete.
			if ((checkExistLang - _languages).Count > 0)
				sentencesWithoutTranslation.Add(this);
		}

		private readonly int hashCode = 0;

		/// <summary>
		/// Gets an integer unique identificator of internal content of this sentence.
		/// </summary>
		/// <returns>Unique code</returns>
		public override int GetHashCode()
		{
			return hashCode;
		}

		/// <summary>
		/// Tests whether an object is equal to this one.
		/// </summary>
		/// <param name="a">Object to compare</param>
		/// <returns><see langword="true"/>, if objects are equal, and <see langword="false"/> otherwise</returns>
		public override bool Equals(object a)
		{
			var ls = a as LocalizSentence;

			if (ls == null)
				return false;
			// The hash is compared first as a cheap rejection; the pairwise comparison below
			// confirms equality.
			if (hashCode != ls.hashCode)
				return false;
			if (_languages.Count != ls._languages.Count)
				return false;

			for (int i = 0; i < _languages.Count; i++)
			{
				if (_languages[i] != ls._languages[i])
					return false;

				if (_translations[i] != ls._translations[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// Compares current object with another one.
		/// </summary>
		/// <param name="other">The object to compare with this</param>
		/// <returns>
		/// Value, indicating the comparition result. A negative value if the current object have lower
		/// value as argument supplements, a positive value if the current object have greater value as
		/// argument supplements, and 0 if values are equal
		/// </returns>
		public int CompareTo(LocalizSentence other)
		{
			// The ordering uses the hash first, so it is arbitrary with respect to text, though
			// consistent with Equals.
			if (hashCode < other.hashCode)
				return -1;
			if (hashCode > other.hashCode)
				return 1;
			if (_languages.Count < other._languages.Count)
				return -1;
			if (_languages.Count > other._languages.Count)
				return 1;

			for (int i = 0; i < _languages.Count; i++)
			{
				// Ordinal comparison keeps the order independent of the current culture, which
				// changes while the application runs.
				int cc = string.CompareOrdinal(_languages[i], other._languages[i]);
				if (cc != 0)
					return cc;

				cc = string.CompareOrdinal(_translations[i], other._translations[i]);
				if (cc != 0)
					return cc;
			}

			return 0;
		}

		/// <summary>
		/// Gets a string containing an ISO identifier of language of given CultureInfo or (in case of 'invariant') English.
		/// </summary>
		/// <param name="info">Culture information to convert</param>
		/// <returns>Identification code</returns>
		public static string ToLanguageCode(CultureInfo info)
		{
			return ToLanguageCode(info.TwoLetterISOLanguageName);
		}

		/// <summary>
		/// Gets a string containing an ISO identifier of given language code.
		/// </summary>
		/// <param name="langName">Language (or culture in Microsoft's sense) name</param>
		/// <returns>Identification code</returns>
		/// <remarks>
		/// Normally the method just returns the parameter (trimming by spaces symbols if necessary) and makes its
		/// lowering (converting to lower case) if appropriate, but if the parameter is specified in the "xx-XX"
		/// MS's culture code, it returns the first part only (e. g. "en" for "en-US", and so on).
		/// </remarks>
		public static string ToLanguageCode(string langName)
		{
			// Only spaces and hyphens at the ends are trimmed. The first two characters are then
			// kept, so "en-US" gives "en" and "english" gives "en".
			langName = langName.Trim(" -".ToCharArray());
			if (langName.Length > 2)
				langName = langName.Substring(0, 2);

			return langName.ToLowerInvariant();
		}
	}
}
