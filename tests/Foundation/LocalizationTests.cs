/*
 * Switches the current culture and checks which of a sentence's translations comes back. A
 * regional culture such as ru-RU picks the ru text, and a culture without a text (fr) gets the
 * English one.
 */
using Altalia.Globalization;
using Xunit;

namespace MeterFramework.Tests.Foundation
{
	public class LocalizationTests
	{
		[Fact]
		public void SentenceFollowsCultureSwitchAndFallsBackToEnglish()
		{
			LocalizationMan.Init("en");
			var sentence = new LocalizSentence("en", "Close this menu", "ru", "Закрыть меню", "de", "Menü schließen");
			Assert.Equal("Close this menu", sentence.GetTranslation());

			LocalizationMan.ChangeCurrentCulture("ru-RU");
			Assert.Equal("Закрыть меню", sentence.GetTranslation());

			LocalizationMan.ChangeCurrentCulture("fr");
			Assert.Equal("Close this menu", sentence.GetTranslation());

			// Restores English, since the culture is global and later tests parse text with it.
			LocalizationMan.ChangeCurrentCulture("en");
		}
	}
}
