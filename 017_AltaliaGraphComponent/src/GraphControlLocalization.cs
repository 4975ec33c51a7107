/*
 * Holds the control's shared localized strings as static fields and fills them once with English
 * defaults plus Russian and German variants. InitializeLocalizations locks on the localization
 * manager instance and returns early when the fields are already set, so repeated or concurrent
 * calls keep the first instances.
 */
using Altalia.Globalization;

namespace Altalia.GraphComponent
{
	static class GraphControlLocalization
	{
		#region Localized strings
		public static LocalizSentence localiz_LoadingData,
			localiz_LoadFileFault,
			localiz_Menu_ShowXAxisMeasTool_Text,
			localiz_TimeAxisUnits_Seconds;
		#endregion

		internal static void InitializeLocalizations()
		{
			lock (LocalizationMan.Inst)
			{
				// The first field stands for all four, because they are only ever assigned
				// together inside this lock.
				if (localiz_LoadingData != null)
					return;

				#region Initialize localized strings with default values
				localiz_LoadingData = new LocalizSentence("en", "Loading...",
					new string[] {"ru", "Загрузка данных...",
						"de", "Laden..." });
				localiz_LoadFileFault = new LocalizSentence("en", "Can't read signal file",
					new string[] { "ru", "Ошибка чтения файла сигнала",
						"de", "Fehler beim lesen da Signaldatei" });
				localiz_Menu_ShowXAxisMeasTool_Text = new LocalizSentence("en", "Show X-axis measure tool",
					new string[] { "ru", "Отображать панель измерений",
						"de", "Messwerkzeug für X-Achse anzeigen" });
				localiz_TimeAxisUnits_Seconds = new LocalizSentence("en", "s",
					new string[] { "ru", "с",
						"de", "s" });
				#endregion
			}//lock
		}
	}
}
