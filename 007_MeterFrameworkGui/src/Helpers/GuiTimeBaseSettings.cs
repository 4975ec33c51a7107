/*
 * Adapts core time-base settings (sampling time, data size and pre/post history) for a property
 * grid. The sampling time is shown as text either as a period or as its reciprocal frequency, both
 * through FloatNumberFormatter with a unit suffix. Period and Frequency write the same
 * SamplingTime value, so editing one changes the other. The two value lists turn the core's preset
 * sampling times into formatted strings, or return null when there are none. GetVisibleOfProperty
 * and ToString both treat a missing sampling time as "the whole block is unavailable".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValreNor;

using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
/// <summary>
/// Настройки временной развертки -- Gui-авторизация
/// </summary>
	[LocalizationResource(typeof(StrResources))]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GuiTimeBaseSettings
	{
	#region Конструкторы и скрытые члены


/// <summary>
/// Конструктор
/// </summary>
///
/// <param name="timeBaseSettings">Настройки - 'Ядро' (не может быть равно null)</param>
///
		public GuiTimeBaseSettings(ICoreTimeBaseSettings timeBaseSettings)
		{
			// Every property dereferences this object, so it is checked once here instead of on
			// each access.
			if (timeBaseSettings == null) {
				throw new ArgumentNullException("timeBaseSettings");
			}
			TimeBaseSettings = timeBaseSettings;
		}


#endregion Конструкторы и скрытые члены


#region Свойства


/// <summary>
/// Настройки - 'Ядро'
/// </summary>
///
		[Browsable(false)]
		public ICoreTimeBaseSettings TimeBaseSettings { get; private set; }


/// <summary>
/// Определяет видимость свойства
/// </summary>
///
/// <param name="propertyName">Имя свойства</param>
///
/// <returns>True - видимо</returns>
///
		public bool GetVisibleOfProperty(string propertyName)
		{
			// Without a sampling time no row is shown, whatever name is asked for.
			if (TimeBaseSettings.SamplingTime == null) {
				return false;
			}
			// Rows whose core value is absent are hidden individually; the getters below also
			// return 0 for these cases, so a grid refresh does not fail on them.
			if (propertyName == "SampleCount" && TimeBaseSettings.DataSize == null) {
				return false;
			}
			if (propertyName == "PrePostHistory" && TimeBaseSettings.PrePostHist == null) {
				return false;
			}

			return true;
		}


/// <summary>
/// Размер окна (Длинна развярки)
/// </summary>
///
		[Localizable(true)]
		public int SampleCount
		{
			get {
				if (TimeBaseSettings.DataSize == null) {
					return 0;
				}
				return TimeBaseSettings.DataSize.Value;
			}
			set
			{
				TimeBaseSettings.DataSize.Value = value;
			}
		}


/// <summary>
/// Количество отсчетов предыстории
/// </summary>
///
		[Localizable(true)]
		public int PrePostHistory
		{
			get {
				if (TimeBaseSettings.PrePostHist == null) {
					return 0;
				}
				return TimeBaseSettings.PrePostHist.Value;
			}
			set
			{
				TimeBaseSettings.PrePostHist.Value = value;
			}
		}


/// <summary>
/// Период дискретизации
/// </summary>
///
		[Localizable(true)]
		[TypeConverter(typeof(StringValuesTypeConverter))]
		public string Period
		{
			// The setter parses with its own unit text, so the getter's output and the setter's
			// input are formatted independently.
			get { return FloatNumberFormatter.ToString(TimeBaseSettings.SamplingTime.Value, GuiResources.GuiTimeBaseSettings_Period_S); }
			set {
				TimeBaseSettings.SamplingTime.Value = FloatNumberFormatter.ToDouble(value, "с");
			}
		}


/// <summary>
/// Список доступных значений периода времени
/// </summary>
///
		[Browsable(false)]
		public List<string> PeriodValues
		{
			get {
				// An empty preset list is reported as null, the same as no list, so callers need
				// only one check.
				if (TimeBaseSettings.SamplingTime.Values == null || TimeBaseSettings.SamplingTime.Values.Count() < 1) {
					return null;
				}
				return TimeBaseSettings.SamplingTime.Values.Select(period => FloatNumberFormatter.ToString(period, GuiResources.GuiTimeBaseSettings_Period_S)).ToList();
			}
		}


/// <summary>
/// Частота дискретизации
/// </summary>
///
		[Localizable(true)]
		[TypeConverter(typeof(StringValuesTypeConverter))]
		public string Frequency
		{
			// Frequency is the reciprocal of the stored period. For example, a sampling time of
			// 0.001 s is formatted as 1/0.001 = 1000, and entering 1000 stores 1/1000 = 0.001 back
			// into SamplingTime.
			get { return FloatNumberFormatter.ToString(1 / TimeBaseSettings.SamplingTime.Value, GuiResources.GuiTimeBaseSettings_Frequency_SPS); }
			set {
				TimeBaseSettings.SamplingTime.Value = 1 / FloatNumberFormatter.ToDouble(value, GuiResources.GuiTimeBaseSettings_Frequency_SPS);
			}
		}


/// <summary>
/// Список доступных значений частот
/// </summary>
///
		[Browsable(false)]
		public List<string> FrequencyValues
		{
			get {
				if (TimeBaseSettings.SamplingTime.Values == null || TimeBaseSettings.SamplingTime.Values.Count() < 1) {
					return null;
				}
				// Each preset period is inverted in the same way, so the list order follows the
				// period list.
				return TimeBaseSettings.SamplingTime.Values.Select(period => FloatNumberFormatter.ToString(1 / period, GuiResources.GuiTimeBaseSettings_Freq)).ToList();
			}
		}

		private string Interval
		{
			get {
				// The span from the first to the last sample covers N-1 periods. For example, 1001
				// samples at 0.001 s give 0.001 × 1000 = 1 s. ToString calls this only after it
				// has checked that DataSize exists.
				return FloatNumberFormatter.ToString(TimeBaseSettings.SamplingTime.Value * (TimeBaseSettings.DataSize.Value - 1), GuiResources.GuiTimeBaseSettings_Period_S);
			}
		}

#endregion Свойства


#region Перегрузка методов


		public override string ToString()
		{
			// The checks run in the same order as in GetVisibleOfProperty: no sampling time, then
			// no data size, then the full "span ((N-1) × period)" form.
			if (TimeBaseSettings.SamplingTime == null) {
				return "Не доступно";
			}

			if (TimeBaseSettings.DataSize == null) {
				return Period;
			}

			return Interval + " ((" + SampleCount + "-1) × " + Period + ")";
		}
#endregion
	}
}
