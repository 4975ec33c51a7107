/*
 * Keeps one process-wide registry of localized sentences and switches the language they all
 * display. Each LocalizSentence registers itself with Inst through AddSentences and passes a
 * callback. A culture change walks every stored callback with the new code and the set of
 * languages to check, and reports false if any sentence lacked one of them. Initialization is
 * lazy: the first access that needs it runs Init with the code of CultureInfo.CurrentCulture.
 * Registry state is guarded by locking Inst, and OnCultureChanged is raised outside that lock
 * after a public culture change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Libraries.Cryptography;

namespace Libraries.Globalization
{
    public class LocalizationMan
    {
        /// <summary>
        /// Single instance; the constructor is private, so every sentence registers here.
        /// </summary>
        public static LocalizationMan Inst = new LocalizationMan();

        public delegate void SimpleEvent();

        public delegate void NewCultureAssignDeleg(string newLang, Set<string> checkExistLang,
            ref List<LocalizSentence> sentencesWithoutTranslation);

        public static event SimpleEvent OnCultureChanged = null;

        private bool _inited = false;
        private readonly List<LocalizSentence> _allSentences = new List<LocalizSentence>(1024);
        /// <summary>
        /// One callback per registered sentence, in registration order; a culture change walks
        /// these, not _allSentences.
        /// </summary>
        private readonly List<NewCultureAssignDeleg> _checkList = new List<NewCultureAssignDeleg>(1024);
        /// <summary>
        /// Languages every sentence is expected to translate; it only grows, taking the
        /// checkLanguages passed to Init and each language switched to.
        /// </summary>
        private readonly Set<string> _checkLanguages = new Set<string>();

        /// <summary>
        /// Empty until the first culture change, so any non-empty code differs from it.
        /// </summary>
        private string _currentCultureISOName = "";

        private LocalizationMan() //private constructor
        {
        }

        /// <summary>
        ///     Invoked automatically on first use if not invoked before.
        ///     Can be invoked earlier, for example, right in program's begining.
        /// </summary>
        public static bool Init(string setCultureTwoLetterISOName, string[] checkLanguages)
            //setCultureTwoLetterISOName e.g. "it", "en"
        {
            lock (Inst)
            {
                // Set before the culture change so that _CheckInited inside _ChangeCurrentCulture
                // does not recurse into Init.
                Inst._inited = true;
                Inst._checkLanguages.Union(checkLanguages);
                return Inst._ChangeCurrentCulture(setCultureTwoLetterISOName);
            }
        }

        public static bool Init(string setCultureTwoLetterISOName)
            //setCultureTwoLetterISOName e.g. "it", "en"
        {
            return Init(setCultureTwoLetterISOName, new string[0]);
        }

        public static bool Init()
        {
            // Uses the two-letter code of the thread's current culture, e.g. "it" for it-IT.
            return Init(LocalizSentence.ToLanguageCode(CultureInfo.CurrentCulture));
        }

        public static string CurrentCultureISOName
        {
            get
            {
                Inst._CheckInited();
                return Inst._currentCultureISOName;
            }
        }

        /// <summary>
        ///     Ensures all sentences have translation to given culture
        /// </summary>
        /// <returns>True if no sentences without translation found so far</returns>
        public bool ChangeCurrentCulture(CultureInfo cult)
        {
            return ChangeCurrentCulture(LocalizSentence.ToLanguageCode(cult));
        }

        /// <summary>
        ///     Ensures all sentences have translation to given culture
        /// </summary>
        /// <returns>True if no sentences without translation found so far</returns>
        public static bool ChangeCurrentCulture(string lang)
        {
            lang = LocalizSentence.ToLanguageCode(lang);
            // Returns early, without locking or raising OnCultureChanged, when the normalized code
            // is already current.
            if (Inst._currentCultureISOName == lang) return true;

            bool res;
            lock (Inst)
            {
                res = Inst._ChangeCurrentCulture(lang);
            }
            // Raised after the lock is released, so handlers run outside it; Init does not raise
            // this event.
            if (OnCultureChanged != null) OnCultureChanged();
            return res;
        }

        private bool _ChangeCurrentCulture(string lang)
        {
            _CheckInited();
            lang = LocalizSentence.ToLanguageCode(lang);
            if (_currentCultureISOName == lang) return true;

            // The new language joins the checked set, so afterwards every sentence must translate
            // every language ever selected as well as those given to Init.
            _checkLanguages.Union(lang);
            _currentCultureISOName = lang;

            // Collects sentences whose callbacks found a checked language missing; only its count
            // is used.
            var deadSentences = new List<LocalizSentence>(_checkList.Count);
            foreach (NewCultureAssignDeleg deleg in _checkList)
                deleg(lang, _checkLanguages, ref deadSentences);
            if (deadSentences.Count > 0)
            {
                return false;
            }
            return true;
        }

        private void _CheckInited()
        {
            // Double-checked test: the unlocked read skips locking once initialized, and the
            // locked read keeps two threads from both running Init.
            if (!_inited)
                lock (this)
                {
                    if (!_inited)
                        Init();
                }
        }

        public void AddSentences(LocalizSentence sent, NewCultureAssignDeleg cultureChangeDeleg)
        {
            lock (this)
            {
                Inst._checkList.Add(cultureChangeDeleg);
                // Inserting at BinarySearch's complement keeps _allSentences ordered by
                // LocalizSentence.CompareTo; an equal sentence found at p gets the new one
                // inserted before it rather than skipped.
                int p = Inst._allSentences.BinarySearch(sent);
                if (p < 0) p = ~p;
                Inst._allSentences.Insert(p, sent);
                var deadSentences = new List<LocalizSentence>(1);
                // A sentence created after initialization gets the current language at once; its
                // missing-translation report is discarded.
                if (_inited) cultureChangeDeleg(Inst._currentCultureISOName, Inst._checkLanguages, ref deadSentences);
            }
        }
    }
}
