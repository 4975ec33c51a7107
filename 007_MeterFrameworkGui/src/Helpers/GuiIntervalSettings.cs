using System;
using System.ComponentModel;
using ValreNor;

using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
/// <summary>
/// Настройки для измерений -- Gui-авторизация
/// </summary>
	[LocalizationResource(typeof(StrResources))]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GuiIntervalSettings
	{
	#region Конструкторы и скрытые члены


/// <summary>
/// Конструктор
/// </summary>
///
/// <param name="coreSettings">Основные настройки интервала (не может быть равно null)</param>
///
		public GuiIntervalSettings(ICoreIntervalSettings coreSettings)
		{
			if (coreSettings == null) {
				throw new ArgumentNullException("coreSettings");
			}
			CoreSettings = coreSettings;
		}


#endregion Конструкторы и скрытые члены


#region Свойства


/// <summary>
/// Основные настройки интервала
/// </summary>
///
		[Browsable(false)]
		public ICoreIntervalSettings CoreSettings { get; private set; }


/// <summary>
/// Определяет видимость свойства 'Длительность'
/// </summary>
///
/// <param name="propertyName">Имя свойства</param>
///
/// <returns>True - видимо</returns>
///
		public bool GetVisibleOfProperty(string propertyName)
		{
			// LengthOfInterval is hidden when the core has no length setting; its getter would
			// otherwise dereference null.
			if (propertyName == "LengthOfInterval" && CoreSettings.LengthOfInterval == null) {
				return false;
			}
			return true;
		}


/// <summary>
/// Метод интервала
/// </summary>
///
		[Localizable(true)]
		public EnumMeasInterval MeasInterval
		{
			get { return CoreSettings.MeasInterval.Value; }
			set {
				CoreSettings.MeasInterval.Value = value;
			}
		}


/// <summary>
/// Начало интервала
/// </summary>
///
		[Localizable(true)]
		public double BeginOfInterval
		{
			get { return CoreSettings.BeginOfInterval.Value; }
		}


/// <summary>
/// Конец интервала
/// </summary>
///
		[Localizable(true)]
		public double EndOfInterval
		{
			get { return CoreSettings.EndOfInterval.Value; }
		}


/// <summary>
/// Длительность интервала
/// </summary>
///
		[Localizable(true)]
		public double LengthOfInterval
		{
			get { return CoreSettings.LengthOfInterval.Value; }
			set {
				CoreSettings.LengthOfInterval.Value = value;
			}
		}


/// <summary>
/// Направление перетаскивания мышкой
/// </summary>
///
		public EnumAttachedXTool AttachedXTool { get; set; }

		private int _BeginCursor = 0;
/// <summary>
/// Начальный курсор
/// </summary>
		public int BeginCursor
		{
			// The stored value is zero-based and is shown one-based, so the visible range is 1 to
			// 1000.
			get { return this._BeginCursor + 1; }
			// A value of 0 or less becomes cursor 1 and anything above 1000 becomes 1000.
			set { this._BeginCursor = MathLib.Bound(value - 1, 0, 999); }
		}

		/// <summary>
		/// The end cursor starts at 1 zero-based, which is shown as 2, one after the begin cursor.
		/// </summary>
		private int _EndCursor = 1;
/// <summary>
/// Конечный курсор
/// </summary>
		public int EndCursor
		{
			get { return this._EndCursor + 1; }
			set { this._EndCursor = MathLib.Bound(value - 1, 0, 999); }
		}


#endregion Свойства


#region Перегрузка методов


		public override string ToString()
		{
			return base.ToString();
		}
#endregion

	}
}
