using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using MeterFramework.Core;

namespace MeterFramework.Gui {
	/// <summary>
	/// Представляет папку с входными воздействиями на измерение
	/// </summary>
	[Guid("B0A7F513-B5F9-4B9A-A64E-87F938979D55")]
	public class GuiSources : GuiFolder {

		/// <summary>Конструктор</summary>
		/// <param name="measurement">Ссылка на родительское измерение</param>
		public GuiSources(GuiMeasurement measurement) : base(measurement, GuiResources.GuiSources_GuiSources_Signal_sources + "") {
		}

		/// <summary>
		/// Добавляет входное воздействие
		/// </summary>
		/// <param name="source">Устройство</param>
		/// <param name="mode">Режим именования</param>
		public void AddSource(GuiUnit source, GuiUnit.EnumAutoNameMode mode) {
			AddChild(source, mode);
		}

		/// <summary>
		/// Входные воздействия
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IEnumerable<CoreSource> CoreSources {
			// Children whose core unit is not a CoreSource are skipped, and the type check also
			// filters out null core units.
			get { return _Childs.Select(guiUnit => guiUnit.CoreUnit).OfType<CoreSource>(); }
		}

		/// <summary>
		/// Сохраняет содержимое объекта в XML-узел.
		/// </summary>
		/// <param name="dest">XML-узел</param>
		public override void WriteToXml(XmlNode dest) {
			base.WriteToXml(dest);
			// Сохраняем источники сигналов
			SaveChildsToXml(Childs, dest, "Source");
		}

		/// <summary>
		/// Загружает содержимое объекта из XML-узла.
		/// </summary>
		/// <param name="src">Загружаемый XML-узел</param>
		/// <param name="version">Текстовый идентификатор версии формата</param>
		public override void ReadFromXml(XmlNode src, string version) {
			base.ReadFromXml(src, version);

			// Читаем источники сигналов
			XmlNodeList sources = src.SelectNodes("Source");
			// A folder with no saved sources keeps its current children unchanged.
			if (sources.Count < 1) {
				return;
			}
			foreach (XmlNode xmlSrc in sources) {
				// An entry whose core unit cannot be resolved, or whose GUI type cannot be created
				// from the XML, is skipped, and the remaining sources still load.
				CoreUnit coreSrc = GetCoreUnitForXML(xmlSrc, version);
				if (coreSrc != null) {
					GuiUnit guiSource = ValreNor.TypeLib.CreateXmlType(xmlSrc, new object[] { Measurement, coreSrc }) as GuiUnit;
					if (guiSource != null) {
						// The unit is added to the folder before its settings are read, so
						// ReadFromXml runs on a unit that already has its parent and measurement.
						AddChild(guiSource);
						guiSource.ReadFromXml(xmlSrc, version);
					}
				}
			}
		}
	}
}
