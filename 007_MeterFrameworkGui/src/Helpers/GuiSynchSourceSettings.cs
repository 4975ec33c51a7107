using System;
using System.ComponentModel;
using ValreNor;

using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
	/// <summary>
	/// Настройки источника синхронизации
	/// </summary>
	[LocalizationResource(typeof(StrResources))]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GuiSynchSourceSettings
	{
		#region Конструкторы и скрытые члены

		/// <summary>
		/// Конструктор
		/// </summary>
		///
		/// <param name="synchSettings">Ссылка ядро (не может быть равно null)</param>
		///
		public GuiSynchSourceSettings(CoreSynchSourceSettings synchSettings)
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
		[Browsable(false)]
		public CoreSynchSourceSettings SynchSettings { get; }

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
			return true;
		}

		/// <summary>
		/// Срабатывания синхронизации по положительному фронту
		/// </summary>
		[Localizable(true)]
		[TypeConverter(typeof(BooleanTypeConverterForLocalization))]
		public bool PositiveEdge
		{
			get { return SynchSettings.PositiveEdge; }
			set { SynchSettings.PositiveEdge = value; }
		}

		/// <summary>
		/// Срабатывания синхронизации по отрицательному фронту
		/// </summary>
		[Localizable(true)]
		[TypeConverter(typeof(BooleanTypeConverterForLocalization))]
		public bool NegativeEdge
		{
			get { return SynchSettings.NegativeEdge; }
			set { SynchSettings.NegativeEdge = value; }
		}

		/// <summary>
		/// Уровень синхронизации
		/// </summary>
		///
		[Localizable(true)]
		public string Level
		{
			get {
				// This unit is a literal here, while GuiSynchSettings takes it from StrResources.
				string siUnits = "В";
				return FloatNumberFormatter.ToString(SynchSettings.Level, siUnits);
			}
			set {
				string siUnits = "В";
				SynchSettings.Level = FloatNumberFormatter.ToDouble(value, siUnits);
			}
		}

		#endregion Свойства

		#region Перегрузка методов

		public override string ToString()
		{
			// A disabled source is reported as off whatever its edges are set to.
			if (!SynchSettings.Enabled) {
				return "Выключена";
			}
			else if (PositiveEdge && NegativeEdge) {
				return "Оба фронта (" + Level + ")";
			}
			else if (PositiveEdge) {
				return "Положительный фронт (" + Level + ")";
			}
			else {
				// This branch is also reached when neither edge is set, so that case reads as the
				// negative edge.
				return "Отрицательный фронт (" + Level + ")";
			}
		}

		#endregion
	}
}
