/*
 * Holds the shared localized messages used in signal restore reports. They are built once per
 * process, the first time any derived object is constructed. Each LocalizSentence takes an English
 * text plus an array of alternating language codes and texts, and {0} marks a value filled in
 * wherever the sentence is used.
 */
using Altalia.Globalization;

namespace Altalia.Signals
{
	public class SignalLocalization
	{
		/// <summary>
		/// Static and protected, so every derived class reads the same instances; they stay null
		/// until a SignalLocalization constructor has run.
		/// </summary>
		protected static LocalizSentence localiz_RstrInf_SignalRestored;
		protected static LocalizSentence localiz_RstrErr_InvalidDestSignal;
		protected static LocalizSentence localiz_RstrErr_HeaderDamaged;
		protected static LocalizSentence localiz_RstrInf_NotRestorablePointsInfo;
		protected static LocalizSentence localiz_RstrInf_AdditionalRestoredPointsInfo;
		protected static LocalizSentence localiz_RstrErr_EmptySignalFile;
		protected static LocalizSentence localiz_RstrWrn_PartlyDamagedIndexer;

		/// <summary>
		/// Only derived classes can create instances, and each construction repeats the
		/// initialization check.
		/// </summary>
		protected SignalLocalization()
		{
			_InitializeLocalizations();
		}

		private static void _InitializeLocalizations()
		{
			// Locks on the shared LocalizationMan instance, so first constructions on several
			// threads build the sentences only once.
			lock (LocalizationMan.Inst)
			{
				// EmptySignalFile is assigned first, so a non-null value means an earlier call has
				// already filled the fields. Because the check and the assignments share the lock,
				// no constructor returns while another is still filling them.
				if (localiz_RstrErr_EmptySignalFile != null) return;

				localiz_RstrErr_EmptySignalFile = new LocalizSentence("en", "Restored file is empty",
																		new string[] { "ru", "Восстановленный файл пуст",
																		                 "de", "Wiederhergestellte Datei ist leer" }
																	);

				localiz_RstrErr_HeaderDamaged = new LocalizSentence("en", "{0}: damaged header found",
																		new string[] { "ru", "{0}: заголовок файла повреждён",
																						"de", "{0}: beschädigter Header gefunden" }
																	);

				localiz_RstrErr_InvalidDestSignal = new LocalizSentence("en", "Can't restore file to signal that already contain data",
																		new string[] { "ru", "Не могу восстановить сигнал из файла: выходной сигнал уже содержит данные",
																						"de", "Datei kann nicht wiederhergestellt werden" }
																	);

				localiz_RstrInf_AdditionalRestoredPointsInfo = new LocalizSentence("en", "additional restored points count: {0}",
																		new string[] { "ru", "восстановлено точек сигнала: {0}",
																						"de", "zusätzlich wiederhergestellte Punktanzahl: {0}" }
																	);

				localiz_RstrInf_NotRestorablePointsInfo = new LocalizSentence("en", "non recoverable points count: {0}",
																		new string[] { "ru", "количество невосстановимых точек: {0}",
																						"de", "nicht wiederherstellbare Punkte: {0}" }
																	);

				localiz_RstrInf_SignalRestored = new LocalizSentence("en", "{0}: restored",
																		new string[] { "ru", "{0}: восстановлен",
																						"de", "{0}: wiederhergestellt" }
																	);

				localiz_RstrWrn_PartlyDamagedIndexer = new LocalizSentence("en", "Indexer file is damaged at position {0}",
																		new string[] { "ru", "Файл индекса повреждён в позиции {0}",
																						"de", "Indexer-Datei ist an Position {0} beschädigt" }
																	);
			}//lock
		}//_InitializeLocalizations()
	}//SignalLocalization
}
