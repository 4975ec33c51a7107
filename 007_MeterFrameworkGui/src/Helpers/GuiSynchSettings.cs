using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using ValreNor;

using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
/// <summary>
/// Настройки синхронизации -- Gui-авторизация
/// </summary>
	[LocalizationResource(typeof(StrResources))]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GuiSynchSettings
	{
	#region Конструкторы и скрытые члены


/// <summary>
/// Конструктор
/// </summary>
///
/// <param name="synchSettings">Ссылка ядро (не может быть равно null)</param>
///
		public GuiSynchSettings(ICoreSynchSettings synchSettings)
		{
			if (synchSettings == null) {
				throw new ArgumentNullException("synchSettings");
			}
			SynchSettings = synchSettings;
		}


#endregion Конструкторы и скрытые члены


#region Свойства


/// <summary>
/// Настройки синхронизации -- 'Ядро'
/// </summary>
///
		[Browsable(false)]
		public ICoreSynchSettings SynchSettings { get; }


/// <summary>
/// Определяет видимость объекта
/// </summary>
///
/// <param name="propertyName">Имя свойства</param>
///
/// <returns>True - видимо</returns>
///
		public bool GetVisibleOfProperty(string propertyName)
		{
			// Without a Level setting every property is hidden, matching the "Не доступно" text in
			// ToString.
			if (SynchSettings.Level == null) {
				return false;
			}

			if (propertyName == "Filter" && SynchSettings.Filter == null) {
				return false;
			}

			if (propertyName == "Source" && SynchSettings.Source == null) {
				return false;
			}
			// A FilterLP equal to zero hides the low-pass filter choice.
			if (propertyName == "FilterLP" && SynchSettings.FilterLP == 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Режим синхронизации
		/// </summary>
		[Localizable(true)]
		[TypeConverter(typeof(EnumTypeConverterForLocalization))]
		public EnumSynchMode Mode {
			get { return SynchSettings.Mode; }
			set { SynchSettings.Mode = value; }
		}

		/// <summary>
		/// Фронт синхронизации
		/// </summary>
		[Localizable(true)]
		[TypeConverter(typeof(EnumTypeConverterForLocalization))]
		public EnumSynchEdge Edge {
			get { return SynchSettings.Edge; }
			set { SynchSettings.Edge = value; }
		}


/// <summary>
/// Источник синхронизации
/// </summary>
///
		[Localizable(true)]
		[TypeConverter(typeof(StringValuesTypeConverter))]
		public string Source
		{
			get { return SynchSettings.Source.Value; }
			set {
				SynchSettings.Source.Value = value;
			}
		}



/// <summary>
/// Фильтр
/// </summary>
///
		[Localizable(true)]
		[TypeConverter(typeof(EnumTypeConverterForLocalization))]
		public LowPassFilter FilterLP {
			get { return SynchSettings.FilterLP; }
			set { SynchSettings.FilterLP = value; }
		}


/// <summary>
/// Список возможных источников синхронизации
/// </summary>
///
		[Browsable(false)]
		public List<string> SourceValues
		{
			get {
				// Null is returned for an empty list as well as a missing one, so callers only
				// need to test for null.
				if (SynchSettings.Source.Values == null || !SynchSettings.Source.Values.Any()) {
					return null;
				}
				return SynchSettings.Source.Values.ToList();
			}
		}


/// <summary>
/// Уровень синхронизации
/// </summary>
///
		[Localizable(true)]
		public string Level
		{
			get {
				string siUnits = StrResources.Units_V;
				// The level is shown and parsed as a number with the volt unit from StrResources.
				return FloatNumberFormatter.ToString(SynchSettings.Level.Value, siUnits);
			}
			set
			{
				string siUnits = StrResources.Units_V;
				SynchSettings.Level.Value = FloatNumberFormatter.ToDouble(value, siUnits);
			}
		}

/// <summary>
/// Фильтр - фильтр синхронизации входного сигнала (текст. значение)
/// </summary>
		[Localizable(true), Category("Synchronization"), TypeConverter(typeof(StringValuesTypeConverter))]
		public string Filter
		{
			get { return SynchSettings.Filter.Value; }
			set { SynchSettings.Filter.Value = value; }
		}

/// <summary>
/// Перечень возможных фильтров синхронизации
/// </summary>
		[Browsable(false)]
		public List<string> FilterValues
		{
			get {
				if (SynchSettings.Filter.Values == null || !SynchSettings.Filter.Values.Any()) {
					return null;
				}
				return SynchSettings.Filter.Values.ToList();
			}
		}


/// <summary>
/// Возвращает иконку для входа синхронизации
/// </summary>
/// <param name="synchInputIndex">Индекс входа синхронизации</param>
/// <returns>Иконка</returns>
		public Image GetSynchInputIcon(int synchInputIndex)
		{
			return GuiResources.Question_24px;
		}

#endregion Свойства


#region Перегрузка методов


		public override string ToString()
		{
			// Level being null marks the whole synchronisation as unavailable, the same test
			// GetVisibleOfProperty uses.
			if (SynchSettings.Level == null) {
				return "Не доступно";
			}
			if (SynchSettings.Source == null) {
				// Without a source setting the mode name is shown instead.
				return Mode.ToString();
			} else {
				return Source;
			}
		}
#endregion

	}
}
