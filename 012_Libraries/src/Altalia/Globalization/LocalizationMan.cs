using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Altalia.Common;

namespace Altalia.Globalization
{
	/// <summary>
	/// Localization manager.
	/// It handles sentences inside localized objects and says them to localized objects whether current language changes.
	/// Not-localized objects could get not-actual localized info at <see cref="E:Altalia.Globalization.LocalizationMan.OnCultureChanged"/> event.
	/// </summary>
	/// <remarks>
	/// All you should to do for normal localization:
	/// 1) Wrap all subject to localization strings in the source code with a <see cref="T:Altalia.Globalization.LocalizSentence"/> object;
	/// 2) Mark all subject to localization component properties as <see cref="F:System.ComponentModel.LocalizableAttribute.Yes"/>;
	/// 3) Add a call to notification delegate form module's <see cref="E:Altalia.Globalization.LocalizationMan.OnCultureChanged"/> event in the localized module's constructor;
	/// 4) While the application initialization, call either to <see cref="M:Altalia.Globalization.LocalizationMan.Init"/> which initializes the module with the current application's language, or to <see cref="M:Altalia.Globalization.LocalizationMan.Init(System.String)"/> which initializes the module with the language specified;
	/// 5) Create all loading plug-ins, if the application is plug-ins-enabled.
	/// </remarks>
	public class LocalizationMan
	{
		/// <summary>
		/// The singleton instance of the localization manager.
		/// For newly created localized objects who wants to get notified about actual sentences.
		/// </summary>
		public static LocalizationMan Inst = new LocalizationMan();

		/// <summary>
		/// Handler of the <see cref="E:Altalia.Globalization.LocalizationMan.OnCultureChanged"/> event.
		/// </summary>
		public delegate void SimpleEvent();

		/// <summary>
		/// The event to which every localized object should subscribe after its creation and for which it releases after object's destruction
		/// and perform renewal of own appearance every time it triggered.
		/// </summary>
		/// <remarks>Handling this event is not required for global and Microsoft's mechanism Component-Form localization process!</remarks>
		public static event SimpleEvent OnCultureChanged;

		/// <summary>
		/// Set by Init before any language is applied, so the nested Init call that _CheckInited
		/// makes cannot recurse back into it.
		/// </summary>
		private bool _inited;
		/// <summary>
		/// Kept sorted through CompareTo so that AddSentences can find the insertion point by
		/// binary search; duplicates are inserted next to their equals.
		/// </summary>
		readonly private List<LocalizSentence> _allSentences = new List<LocalizSentence>(1024);
		/// <summary>
		/// One callback per registered sentence, in registration order. Entries are only ever
		/// added, so every sentence ever built keeps being updated on each language switch.
		/// </summary>
		readonly private List<NewCultureAssignDeleg> _checkList = new List<LocalizationMan.NewCultureAssignDeleg>(1024);
		/// <summary>
		/// Grows with every Init call and every language switched to, and never shrinks. A sentence
		/// counts as missing translations if it lacks any of these languages.
		/// </summary>
		readonly private Set<string> _checkLanguages = new Set<string>();

		/// <summary>
		/// Empty until the first switch, so the first real language code never matches it and
		/// always triggers a full update.
		/// </summary>
		private string _currentCultureISOName = "";

		private LocalizationMan()
		{
		}

		/// <summary>
		/// Initializes the language of localized objects by the specified language with some "check languages", and updates all of them.
		/// </summary>
		/// <param name="setCultureTwoLetterISOName">Initial language of localized objects</param>
		/// <param name="checkLanguages">"Check languages" to test all sentences registered in the <see cref="T:Altalia.Globalization.LocalizationMan"/> object for presence them</param>
		/// <returns><see langword="true"/>, if the language is supported natively, and <see langword="false"/> if other language(s) was substituted</returns>
		/// <remarks>
		/// Use the method only at initial phase of localization after module loading, otherwise the module will become non-localized and you may need to initialize it again.
		/// </remarks>
		public static bool Init(string setCultureTwoLetterISOName, string[] checkLanguages)
		{
			// Init can run from inside _CheckInited on the same thread while this lock is already
			// held; Monitor locks are reentrant, so that does not deadlock.
			lock (Inst)
			{
				Inst._inited = true;
				// This is done before the switch so that the check languages are already counted
				// when the sentences report what is missing.
				Inst._checkLanguages.Union(checkLanguages);
				// If the requested language equals the current one, this returns true without
				// re-running the callbacks.
				return Inst._ChangeCurrentCulture(setCultureTwoLetterISOName);
			}
		}

		/// <summary>
		/// Initializes the language of localized objects by the specified language.
		/// </summary>
		/// <param name="setCultureTwoLetterISOName">Initial language of localized objects</param>
		/// <returns><see langword="true"/>, if the language is supported natively, and <see langword="false"/> if other language(s) was substituted</returns>
		/// <remarks>
		/// Use the method only at initial phase of localization after module loading, otherwise the module will become non-localized and you may need to initialize it again.
		/// </remarks>
		public static bool Init(string setCultureTwoLetterISOName)
		{
			// With no check languages, only the target language is checked. For example, "ru"
			// reports false for a sentence holding just "en" and "he".
			return Init(setCultureTwoLetterISOName, new string[] { });
		}

		/// <summary>
		/// Initializes the language of localized objects by the current application's language.
		/// </summary>
		/// <returns><see langword="true"/>, if the language is supported natively, and <see langword="false"/> if English loaded</returns>
		/// <remarks>
		/// Use the method only at initial phase of localization after module loading, otherwise the module will become non-localized and you may need to initialize it again.
		/// </remarks>
		public static bool Init()
		{
			// For example, a current culture of "de-AT" yields "de".
			return Init(LocalizSentence.ToLanguageCode(CultureInfo.CurrentCulture));
		}

		/// <summary>
		/// Gets the two-letter code of the current language ("en", e.g.).
		/// </summary>
		public static string CurrentCultureISOName
		{
			get
			{
				// Reading the language before any Init triggers an implicit Init with the system
				// culture.
				Inst._CheckInited();
				return Inst._currentCultureISOName;
			}
		}

		/// <summary>
		/// Changes the current application's language.
		/// </summary>
		/// <param name="cult">The language to set</param>
		/// <returns><see langword="true"/>, if the language has native support, and <see langword="false"/> if English value loaded</returns>
		public bool ChangeCurrentCulture(CultureInfo cult)
		{
			return ChangeCurrentCulture(LocalizSentence.ToLanguageCode(cult));
		}

		/// <summary>
		/// Changes the current application's language.
		/// </summary>
		/// <param name="lang">The language to set</param>
		/// <returns><see langword="true"/>, if the language has native support, and <see langword="false"/> if English value loaded</returns>
		public static bool ChangeCurrentCulture(string lang)
		{
			// Normalized here as well, so that "en-US" compares equal to a stored "en" in the
			// early exit below.
			lang = LocalizSentence.ToLanguageCode(lang);
			SimpleEvent se;

			// This check is made without the lock; _ChangeCurrentCulture repeats it under the
			// lock.
			if (Inst._currentCultureISOName == lang)
				return true;

			bool ret;
			lock (Inst)
			{
				ret = Inst._ChangeCurrentCulture(lang);
			}

			// The event is raised outside the lock, so handlers may read sentences or switch the
			// language again without holding it. It is also skipped when the language was
			// unchanged.
			if ((se = OnCultureChanged) != null)
				se();

			return ret;
		}

		private bool _ChangeCurrentCulture(string lang)
		{
			// This may run Init, which sets the language itself; the equality check below then
			// returns true for that same language.
			_CheckInited();

			lang = LocalizSentence.ToLanguageCode(lang);

			if (_currentCultureISOName == lang)
				return true;

			// Once a language has been switched to, it stays a check language from then on.
			_checkLanguages.Union(lang);
			// This is assigned before the callbacks run, so the new value is already visible to
			// any code they trigger.
			_currentCultureISOName = lang;

			List<LocalizSentence> lsw = new List<LocalizSentence>(_checkList.Count);

			foreach (var cad in _checkList)
			{
				cad(lang, _checkLanguages, ref lsw);
			}

			// The result is false if even one sentence lacks any check language, including
			// languages used earlier.
			if (lsw.Count > 0)
				return false;

			return true;
		}

		/// <summary>
		/// Double-checked: the first test avoids the lock once initialized. If nothing has been
		/// initialized, this falls back to the system culture.
		/// </summary>
		void _CheckInited()
		{
			if (_inited)
				return;

			lock (this)
			{
				if (_inited)
					return;

				Init();
			}
		}

		/// <summary>
		/// Delegate for processing appropriate translation of sentences managed by the <see cref="T:Altalia.Globalization.LocalizationMan"/> object.
		/// </summary>
		/// <param name="newLang">The culture language the application will initialized itself with</param>
		/// <param name="checkExistLang">Languages that was specified for checking presence of translation for them</param>
		/// <param name="sentencesWithoutTranslation">Sentences which be not having translations for all of checking languages</param>
		/// <remarks>
		/// This delegate will be called with giving itself the object of the <see cref="T:Altalia.Globalization.LocalizationMan"/> class, which currently registered for
		/// localization callbacks, each time when language was changed - to appropriate translation of each sentence to be specified.
		/// </remarks>
		public delegate void NewCultureAssignDeleg(string newLang, Set<string> checkExistLang, ref List<LocalizSentence> sentencesWithoutTranslation);

		/// <summary>
		/// Runs from each LocalizSentence constructor. Static sentences can therefore register
		/// before Init, in which case their callback first runs at Init.
		/// </summary>
		public void AddSentences(LocalizSentence sent, NewCultureAssignDeleg cultureChangeDeleg)
		{
			lock (this)
			{
				// The callback is kept even if an equal sentence is already registered, so both
				// instances receive updates.
				Inst._checkList.Add(cultureChangeDeleg);
				// BinarySearch relies on CompareTo, so a sentence whose hash or content changed
				// after insertion would break the ordering.
				int idx = Inst._allSentences.BinarySearch(sent);
				if (idx < 0)
					idx = ~idx;
				Inst._allSentences.Insert(idx, sent);
				List<LocalizSentence> lsw = new List<LocalizSentence>(1);
				// A sentence created after Init picks up the current language at once. Any missing
				// translations it has are collected in lsw and dropped here.
				if (_inited)
					cultureChangeDeleg(Inst._currentCultureISOName, Inst._checkLanguages, ref lsw);
			}
		}
	}
}
