/*
 * Presents a core network-settings object as an expandable property-grid entry, passing the IP
 * address and port straight through to that object so the wrapper keeps no copy of its own.
 * GetVisibleOfProperty hides Port when the core settings say only an address applies. ToString
 * summarises the connection state rather than the values.
 */
using System;
using System.ComponentModel;
using System.Net;

using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
/// <summary>
/// Настройки сетевого интерфейса -- Gui-авторизация
/// </summary>
	[LocalizationResource(typeof(StrResources))]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GuiNetworkSettings
	{
		/// <summary>
		/// Set once by the constructor and never null afterwards, so every property reads and
		/// writes the live core object.
		/// </summary>
		private ICoreNetworkSettings _coreSettings = null;

	#region Конструкторы и скрытые члены


/// <summary>
/// Конструктор
/// </summary>
///
/// <param name="coreSettings">Настройки сетевого инерфейса (не может быть равно null)</param>
///
		public GuiNetworkSettings(ICoreNetworkSettings coreSettings)
		{
			if (coreSettings == null) {
				throw new ArgumentNullException("coreSettings");
			}
			this._coreSettings = coreSettings;
		}

#endregion Конструкторы и скрытые члены


#region Свойства


[Localizable(true)]
[TypeConverter(typeof(IPTypeConverter))]
public IPAddress IPAddress
{
get { return _coreSettings.IPAddress; }
set { _coreSettings.IPAddress = value; }
}


[Localizable(true)]
public uint Port
{
get { return _coreSettings.Port; }
set { _coreSettings.Port = value; }
}


/// <summary>
/// Определяет видимость свойства 'Порт'
/// </summary>
///
/// <param name="propertyName">Имя свойства</param>
///
/// <returns>True - видимо</returns>
///
		public bool GetVisibleOfProperty(string propertyName)
		{
			// Any other name, including unknown ones, is reported visible.
			if (propertyName == "Port" && _coreSettings.OnlyAddress) {
				return false;
			}
			return true;
		}

#endregion Свойства


#region Перегрузка методов


		public override string ToString()
		{
			if (_coreSettings.Connected) {
				// A missing resource string yields an empty caption rather than null.
				return GuiResources.GuiNetworkSettings_ToString_Connect ?? "";
			} else {
				return GuiResources.GuiNetworkSettings_ToString_Disconnect ?? "";
			}
		}
#endregion
	}
}
