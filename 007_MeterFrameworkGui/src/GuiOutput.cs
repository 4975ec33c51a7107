using System;
using MeterFramework.Gui.Mathematics;
using MeterFramework.Core;

namespace MeterFramework.Gui {
	/// <summary>
	/// Команда добавления устройства
	/// </summary>
	/// <typeparam name="T">Тип устройства</typeparam>
	public class GuiCmdAddDevice<T> : GuiCommand where T : GuiUnit {
		private GuiMeasurement _Measurement;


		/// <summary>Конструктор</summary>
		/// <param name="meas">Ссылка на измерение</param>
		/// <param name="cmdText">Текст команды</param>
		public GuiCmdAddDevice(GuiMeasurement meas, string cmdText) {
			FullName = cmdText;
			Description = cmdText;
			_Measurement = meas;
		}


		/// <summary>Взводится, если команда доступна</summary>
		public override bool Enabled {
			// The command is available only while the measurement is stopped, so devices are never
			// added to a running measurement; the stored flag alone cannot enable it.
			get { 
				return _Enabled && _Measurement != null &&
					_Measurement.State == EnumMeasurementState.Ready;
			}
			set { _Enabled = value; }
		}


		/// <summary>Выполнить команду</summary>
		protected override void DoExecute() {
			// The new unit is shown in the source view and then selected, so both calls rely on
			// the unit already belonging to the measurement.
			GuiUnit unit = _Measurement.AddDevice<T>();
			_Measurement.ShowSource(unit);
			unit.Select();
		}
	}

	/// <summary>
	/// Команда выполнения некоторых действий
	/// </summary>
	public class GuiCmdAction : GuiCommand {
		readonly GuiMeasurement _measurement;
		DelegateCmdAction _action;


		/// <summary>Конструктор</summary>
		/// <param name="meas">Ссылка на измерение</param>
		/// <param name="cmdText">Текст команды</param>
		/// <param name="action">Делегат</param>
		public GuiCmdAction(GuiMeasurement meas, string cmdText, DelegateCmdAction action) {
			FullName = cmdText;
			Description = cmdText;
			_measurement = meas;
			_action = action;
		}


		/// <summary>Взводится, если команда доступна</summary>
		public override bool Enabled {
			// As with adding devices, the action may run only while the measurement is stopped and
			// the stored flag is set.
			get { 
				return _Enabled && _measurement != null &&
					_measurement.State == EnumMeasurementState.Ready;
			}
			set { _Enabled = value; }
		}


		/// <summary>Выполнить команду</summary>
		protected override void DoExecute() {
			// A null delegate makes the command do nothing instead of throwing.
			if (_action != null) {
				_action(_measurement);
			}
		}
	}

	/// <summary>
	/// Представляет базовый выход устройства пользовательского интерфейса.
	/// </summary>
	public partial class GuiOutput : GuiUnitWithName {
		private int _OutputIndex;
		private bool _Inversion;
		private Helpers.GuiLinearTransform _LinearTransform;
		private OutputRange _OutputRange;
		/// <summary>
		/// Рисователь рамки иконки
		/// </summary>
		protected Helpers.IconBorderPainter _IconBorderPainter = new Helpers.IconBorderPainter(System.Drawing.Color.Black, 0, 0, 3);

		/// <summary>Конструктор</summary>
		protected GuiOutput(GuiMeasurement measurement, int outputIndex) : base(measurement) {
			// Сброс значений по умолчанию
			_Name = "Выход";
			// Outputs are named and typed with the same fixed text until a device or loaded
			// settings rename them.
			_ObjectType = "Выход";

			// The transform and range objects keep a back reference to this output, so they are
			// created once here and never replaced; the LinearTransform and OutputRange properties
			// have no setter.
			_LinearTransform = new Helpers.GuiLinearTransform(this);
			_OutputRange = new OutputRange(this);
			_OutputIndex = outputIndex;
		}


		/// <summary>
		/// Индекс выхода блока
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int OutputIndex {
			get { return _OutputIndex; }
		}

		/// <summary>
		/// Ссылка на выход устройства
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Core.CoreOutput CoreOutput {
			// The output is located by index in the core unit's output list, so the index must
			// stay within that list for this and every property that forwards to it.
			get { return CoreUnit.Outputs[_OutputIndex]; }
		}

		/// <summary>
		/// Сигнал выхода устройства
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Core.Signal.BaseSignal Signal {
			get { return CoreOutput.Signal; }
		}

		/// <summary>Метка времени относительно сигнала синхронизации</summary>
		[System.ComponentModel.Localizable(true)]
		public double TimeShift {
			get { return CoreOutput.TimeShift; }
			set { CoreOutput.TimeShift = value; }
		}

		/// <summary>
		/// Возвращает флаг корректности данных
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool Valid {
			get { return CoreUnit.Outputs[_OutputIndex].SignalIsValid; }
		}

		/// <summary>
		/// Возвращает иконку устройства в активном состоянии.
		/// </summary>
		public override System.Drawing.Image ActiveIcon {
			get { return Helpers.IconLayerPainter.GetIcon(24, 24, System.Drawing.Color.Black, ActiveIconLayers); }
		}

		/// <summary>
		/// Возвращает иконку устройства в неактивном состоянии.
		/// </summary>
		public override System.Drawing.Image InactiveIcon {
			get { return Helpers.IconLayerPainter.GetIcon(24, 24, System.Drawing.Color.Black, InactiveIconLayers); }
		}

		/// <summary>
		/// Слои иконки в активном состоянии (выход без своей иконки рисует иконку по умолчанию в рамке).
		/// </summary>
		protected virtual System.Collections.Generic.IEnumerable<Helpers.IconLayerPainter> ActiveIconLayers {
			get {
				yield return new Helpers.ImagePainter(_DefaultIcon);
				yield return _IconBorderPainter;
			}
		}

		/// <summary>
		/// Слои иконки в неактивном состоянии.
		/// </summary>
		protected virtual System.Collections.Generic.IEnumerable<Helpers.IconLayerPainter> InactiveIconLayers {
			get {
				yield return new Helpers.ImagePainter(_DefaultIcon);
				yield return _IconBorderPainter;
			}
		}

		/// <summary>
		/// Возвращает флаг видимости свойства по отдельности
		/// Данный метод определяется методами устройства, если видимость зависит от состояния устройства
		/// </summary>
		/// <param name="propertyName">Имя свойства</param>
		/// <returns>Если true, то свойство будет видимым, иначе - скрытым.</returns>
		public override bool GetVisibleOfProperty(string propertyName) {
			// Post-processing fields are hidden when the device lacks support, and each parameter
			// appears only for its own processing type, e.g. the window only for smoothing and the
			// cut-off only for the low-pass filter.
			if (propertyName == "PostProcType" || propertyName == "PostProcOn") {
				return PostProcSupport;
			} else if (propertyName == "SmoothingWindow") {
				return PostProcSupport && (PostProcType == EnumPostProcType.Smoothing);
			} else if (propertyName == "FcutAsString") {
				return PostProcSupport && (PostProcType == EnumPostProcType.LPFilter);
			} else {
				return base.GetVisibleOfProperty(propertyName);
			}
		}

		/// <summary>Разрешен ли выход</summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Settings")]
		[System.ComponentModel.TypeConverter(typeof(BooleanTypeConverterForLocalization))]
		public virtual bool Enabled {
			// The base output is always enabled and ignores writes; derived outputs override both
			// accessors when they can be switched off.
			get { return true; }
			set { }
		}

		/// <summary>
		/// Цвет трассеров которыми рисуется данный выход
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Settings")]
		public System.Drawing.Color Color {
			get { return _IconBorderPainter.Color; }
			set {
				// Repeated assignment of the same colour is skipped so no change notification is
				// raised.
				if (Color == value) {
					return;
				}
				_IconBorderPainter.Color = value;
				GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);
			}
		}

		/// <summary>
		/// Единицы измерения выходного сигнала устройства
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Output")]
		public string Units {
			// The getter reads Units while the setter writes UserUnits, so a value written here
			// may read back differently if the core derives Units from more than the user value.
			get { return CoreUnit.Outputs[_OutputIndex].Units; }
			set { CoreUnit.Outputs[_OutputIndex].UserUnits = value; }
		}

		/// <summary>
		/// Флаг инверсии входного сигнала
		/// (умножается на -1 на входе в измерение)
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Output")]
		[System.ComponentModel.TypeConverter(typeof(BooleanTypeConverterForLocalization))]
		public bool Inversion {
			get { return _Inversion; }
			set {
				// The core transform is rebuilt only when the flag really changes.
				if (Inversion == value) {
					return;
				}
				_Inversion = value;
				ApplayTransform();
			}
		}

		/// <summary>
		/// Параметры линейного преобразования выходного сигнала устройства
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Output")]
		[System.ComponentModel.Editor(typeof(Helpers.GuiLinearTransformEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Helpers.GuiLinearTransform LinearTransform {
			get { return _LinearTransform; }
		}

		/// <summary>
		/// Приводит в соответствие параметры трансформации ядра измерения и оболочки измерения
		/// </summary>
		public virtual void ApplayTransform() {
			// Inversion is folded into the coefficients sent to the core. With the transform
			// enabled, A = 2 and B = 5, inversion sends (-2, -5), giving -(2x + 5). With the
			// transform disabled, only the sign is sent, as (-1, 0) or (1, 0).
			if (LinearTransform.Enabled) {
				if (_Inversion) {
					CoreUnit.Outputs[_OutputIndex].SetLinearTransform(-LinearTransform.A, -LinearTransform.B);
				} else {
					CoreUnit.Outputs[_OutputIndex].SetLinearTransform(LinearTransform.A, LinearTransform.B);
				}
			} else {
				CoreUnit.Outputs[_OutputIndex].SetLinearTransform(_Inversion ? -1.0f : 1.0F, 0.0f);
			}
			// A notification follows every rebuild, including one where the coefficients did not
			// change.
			GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);
		}

		/// <summary>
		/// Возвращает флаг того, что устройство поддерживает постпроцессинг
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual bool PostProcSupport {
			get { return true; }
		}

		/// <summary>
		/// Включить постпроцессинг
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("PostProcessing")]
		[System.ComponentModel.TypeConverter(typeof(BooleanTypeConverterForLocalization))]
		public bool PostProcOn {
			get { return CoreOutput.PostProcOn; }
			set { CoreOutput.PostProcOn = value; }
		}

		/// <summary>
		/// Тип постпроцессинга
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("PostProcessing")]
		[System.ComponentModel.TypeConverter(typeof(EnumTypeConverterForLocalization))]
		public EnumPostProcType PostProcType {
			get { return CoreOutput.PostProcType; }
			set { CoreOutput.PostProcType = value; }
		}

		/// <summary>
		/// Размер окна сглаживания скользящего среднего
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("PostProcessing")]
		public int SmoothingWindow {
			get { return CoreOutput.SmoothingWindow; }
			set { CoreOutput.SmoothingWindow = value; }
		}

		/// <summary>
		/// Частота среза фильтра
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double Fcut {
			get { return CoreOutput.Fcut; }
			set { CoreOutput.Fcut = value; }
		}

		/// <summary>
		/// Частота среза фильтра
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("PostProcessing")]
		public string FcutAsString {
			// The cut-off is shown and parsed with the hertz unit and four significant digits via
			// the shared formatter; the editor uses this string, while Fcut itself is hidden.
			get { return ValreNor.FloatNumberFormatter.ToString(Fcut, "Гц", 4); }
			set { Fcut = ValreNor.FloatNumberFormatter.ToDouble(value, "Гц"); }
		}

		/// <summary>
		/// Диапазон отображения выходного сигнала
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Output")]
		public OutputRange OutputRange {
			get { return _OutputRange; }
		}

		/// <summary>
		/// Сохраняет содержимое объекта в XML-узел.
		/// </summary>
		/// <param name="dest">XML-узел</param>
		public override void WriteToXml(System.Xml.XmlNode dest) {
			base.WriteToXml(dest);
			// Post-processing settings, time shift and display range are not written here; only
			// enabled state, colour, inversion and the transform go into this node.
			ValreNor.Xml.XMLLib.AddXmlNode(dest, "Enabled", Enabled);
			ValreNor.Xml.XMLLib.AddXmlNode(dest, "Color", Color);
			ValreNor.Xml.XMLLib.AddXmlNode(dest, "Inversion", Inversion);
			System.Xml.XmlNode lt = ValreNor.Xml.XMLLib.AddXmlNode(dest, "LinearTransform");
			LinearTransform.SaveToXml(lt);
		}
		/// <summary>
		/// Загружает содержимое объекта из XML-узла.
		/// </summary>
		/// <param name="src">Загружаемый XML-узел</param>
		/// <param name="version">Текстовый идентификатор версии формата</param>
		public override void ReadFromXml(System.Xml.XmlNode src, string version) {
			base.ReadFromXml(src, version);
			System.Xml.XmlNode enabled = ValreNor.Xml.XMLLib.GetXmlNode(src, "Enabled");
			if (enabled != null) {
				// Each element is optional on load; a missing one leaves the current value
				// unchanged, so older files still load.
				Enabled = ValreNor.Xml.XMLLib.NodeToBool(enabled);
			}
			System.Xml.XmlNode color = ValreNor.Xml.XMLLib.GetXmlNode(src, "Color");
			if (color != null) {
				Color = ValreNor.Xml.XMLLib.NodeToColor(color);
			}
			System.Xml.XmlNode inversion = ValreNor.Xml.XMLLib.GetXmlNode(src, "Inversion");
			if (inversion != null) {
				// Setting Inversion sends a transform to the core before the saved transform is
				// loaded below.
				Inversion = ValreNor.Xml.XMLLib.NodeToBool(inversion);
			}
			System.Xml.XmlNode lt = ValreNor.Xml.XMLLib.GetXmlNode(src, "LinearTransform");
			if (lt != null) {
				// After loading the transform, the core coefficients are refreshed only if
				// LoadFromXml or the transform object calls ApplayTransform.
				LinearTransform.LoadFromXml(lt);
			}
		}

		/// <summary>
		/// Возвращает значение, указывающее, можно ли данный выход связать с другим выходом
		/// </summary>
		public override bool CanLinked {
			get { return true; }
		}

		/// <summary>
		/// Добавляет команды математики в список
		/// </summary>
		/// <param name="commands">Список команд</param>
		/// <param name="output">Выход, к которому относятся команды</param>
		protected static void AddMathCommands(System.Collections.Generic.List<GuiCommand> commands, GuiOutput output) {
			// One command is added per one-argument operation; the Undefined placeholder is skipped,
			// so new enum values show up in the menu automatically.
			foreach (GuiMath1ArgOperation.EnumMathOperation math in Enum.GetValues(typeof(GuiMath1ArgOperation.EnumMathOperation))) {
				if (math != GuiMath1ArgOperation.EnumMathOperation.Undefined) {
					commands.Add(new GuiCmdAdd1ArgOperation(output, math));
				}
			}
			commands.Add(new GuiCmdAddSmoothing(output));
			commands.Add(new GuiCmdAddFilter(output));
			commands.Add(new GuiCmdAddButterworthFilter(output));
			commands.Add(new GuiCmdAddFrameMath(output, GuiFrameMath.EnumMathParameter.Mean));
			commands.Add(new GuiCmdAddFrameMath(output, GuiFrameMath.EnumMathParameter.Min));
			commands.Add(new GuiCmdAddFrameMath(output, GuiFrameMath.EnumMathParameter.Max));
			commands.Add(new GuiCmdAddFrameMath(output, GuiFrameMath.EnumMathParameter.RMS));
			commands.Add(new GuiCmdAddFrameMath(output, GuiFrameMath.EnumMathParameter.STD));
		}
	}

	/// <summary>
	/// Диапазон отображения выходного сигнала
	/// </summary>
	[LocalizationResource(typeof(Localization.StrResources))]
	[System.ComponentModel.TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class OutputRange {
		private GuiOutput _GuiOutput;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="guiOutput">Ссылка на выход, которому относится диапазон отображения</param>
		public OutputRange(GuiOutput guiOutput) {
			_GuiOutput = guiOutput;
			ReadOnly = false;
		}

		/// <summary>
		/// Устанавливает или получает значение, указывающее должны ли быть разрешены редактирование параметров изменения выходного сигнала
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Метод, указывающий разрешено ли редактирование данного свойства
		/// </summary>
		/// <param name="propertyName">Имя свойства</param>
		/// <returns>True, если разрешено и false в противном случае</returns>
		public bool GetEnabledOfProperty(string propertyName) {
			// One flag governs all properties, so a read-only range locks both bounds together.
			return !ReadOnly;
		}

		/// <summary>
		/// Минимальное значение диапазона
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		public string Minimum {
			get {
				double min = _GuiOutput.CoreOutput.Min;
				// NaN marks an unset bound and is shown as null, so the grid shows an empty field.
				if (double.IsNaN(min)) {
					return null;
				} else {
					return ValreNor.FloatNumberFormatter.ToString(min, _GuiOutput.Units);
				}
			}
			set {
				// Writes to a read-only range are ignored silently rather than rejected.
				if (ReadOnly) {
					return;
				}
				double min = double.NaN;
				// An empty or null string clears the bound by storing NaN, which reverses how the
				// getter treats NaN.
				if (!string.IsNullOrEmpty(value)) {
					min = ValreNor.FloatNumberFormatter.ToDouble(value, _GuiOutput.Units);
				}
				_GuiOutput.CoreOutput.Min = min;
			}
		}

		/// <summary>
		/// Максимальное значение диапазона
		/// </summary>
		[System.ComponentModel.Localizable(true)]
		public string Maximum {
			get {
				double max = _GuiOutput.CoreOutput.Max;
				if (double.IsNaN(max)) {
					return null;
				} else {
					return ValreNor.FloatNumberFormatter.ToString(max, _GuiOutput.Units);
				}
			}
			set {
				if (ReadOnly) {
					return;
				}
				double max = double.NaN;
				if (!string.IsNullOrEmpty(value)) {
					max = ValreNor.FloatNumberFormatter.ToDouble(value, _GuiOutput.Units);
				}
				_GuiOutput.CoreOutput.Max = max;
			}
		}

		/// <summary>
		/// Приводит к виду для GridView
		/// </summary>
		/// <returns>Строка преобразования объекта к виду для GridView</returns>
		public override string ToString() {
			string min = Minimum;
			string max = Maximum;
			if (string.IsNullOrEmpty(min) && string.IsNullOrEmpty(max)) {
				// When both bounds are unset, a single "not set" text is shown; when only one is
				// unset, "_" stands in its place, e.g. "[ 0 V ;  _  ]".
				return "[" + GuiResources.GuiMsgNotSet + "]";
			} else {
				return "[ " + (string.IsNullOrEmpty(min) ? "_ " : min) +
									" ;  " + (
									string.IsNullOrEmpty(max) ? "_ " : max) + " ]";
			}
		}
	}
}
