using GuiX = MeterFramework.SellaLio.Properties;

using System.ComponentModel;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui;
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core;
using System;
using System.Xml;
using System.Collections.Generic;
using MeterFramework.Gui.Localization;
using MeterFramework.SellaLio.Helpers;
using System.Drawing;

using GuiXX = MeterFramework.SellaLio;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Представление термометра
    /// </summary>
    [LocalizationResourceAttribute(new Type[] { typeof(SellaLioStrResources), typeof(StrResources) })]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [Guid("18E3101C-17E3-42B2-A379-15395FED3C0B")]
    public class GuiB390Termometer : GuiUnitWithName
    {
        // Декоратор устройства
        private GuiDescription _Description;

        // Многоконтактный интерфейс связи
        private GuiMultiTransport _multiTransport;
		
		#region Init / Clone

        /// <summary>
        /// Создает новое пользовательское представление устройства
        /// </summary>
        public GuiB390Termometer(GuiMeasurement measurement) : 
            this(measurement, new CoreB390Termometer(measurement.CoreScheme))
        {            
        }

        /// <summary>
        /// Создает новое пользовательское представление устройства
        /// </summary>
        public GuiB390Termometer(GuiMeasurement measurement, CoreB390Termometer adc)
            : base(measurement)
        {
            // The base constructor has already run with measurement; this check only protects the
            // steps below.
            if (measurement == null)
                throw new ArgumentNullException("measurement");

            // The core device drives everything that follows, including the decorator, the
            // transport wrapper and the channels, so it must be present.
            if (adc == null)
                throw new ArgumentNullException("adc");

            // Создать прибор
            CoreDevice = adc;

            // Декоратор
            _Description = new GuiDescription(CoreDevice.Description);

            // Транспорт
            _multiTransport = new GuiMultiTransport(CoreDevice.FusedSettings);

            // Это поле не отображается в дереве, но это свойство
            // высветится в панели свойств
            _ObjectType = _Description.ShortType;
            // The tree name defaults to the short type until the user renames it.
            _Name = _Description.ShortType;

            // Создать входы
            CreateChannels();

            // Установить тему объекта
            ApplyTheme(Measurement.Theme);

            // Подписаться на сообщения сиситемы
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
		}

		#endregion

        #region IDispose

        /// <summary>
        /// Освободить занятые ресурсы
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing comes first, while CoreUnit still returns a live CoreDevice.
            if (disposing)
            {
                // Отписаться от сообщений системы
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            // The core device is disposed after the base has torn down the channels, which
            // subscribe to CoreUnit events and unsubscribe from them in their own Dispose.
            if (disposing)
            {
                // Удалить связанный объект
                CoreDevice.Dispose();
                CoreDevice = null;
            }
        }
        #endregion

        #region Настройки измерений

        /// <summary>
        /// Декоратор
        /// </summary>
        [Category("Common")]
        [Localizable(true)]
        public GuiDescription Description { get { return _Description; } }

        /// <summary>
        /// Режим работы термометра без преобразвания напряжения в градусы (напряжение)
        /// </summary>
        [Category("Common")]
        [Localizable(true)]
        [TypeConverter(typeof(BooleanTypeConverterForLocalization))]
        public Boolean SkipConvertionToT
        {
            // Both accessors pass straight through to the core device, so nothing is cached here.
            get { return CoreDevice.SkipConvertion; }
            set { CoreDevice.SkipConvertion = value; }
        }

        /// <summary>
        /// Включить/выключить сервер
        /// </summary>
        [Category("Common")]
        [Localizable(true)]
        [TypeConverter(typeof(BooleanTypeConverterForLocalization))]
        public Boolean ServerEnabled
        {
            get { return CoreDevice.ServerEnabled; }
            set { CoreDevice.ServerEnabled = value; }
        }

        /// <summary>
        /// Многоконтактный интерфейс для связи
        /// </summary>
        [Category("Common")]
        [Localizable(true)]
        public GuiMultiTransport MultiTransport { get { return _multiTransport; } }

        /// <summary>
        /// Аппаратные настройки прибора
        /// </summary>
        [Category("Settings")]
        [Localizable(true)]
        public GuiTimeBaseSettings TimeBaseSettings { get { return new GuiTimeBaseSettings(CoreDevice.CurrentTimeBaseSettings); } }

        
        #endregion

        #region GUI

        /// <summary>
        /// Get enumeration of Icon layers for ActiveIcon
        /// </summary>
        private IEnumerable<MeterFramework.Gui.Helpers.IconLayerPainter> ActiveIconLayers
        {
            // The base icon is yielded first, then at most one state point on top; a ColorState
            // not listed adds nothing.
            get
            {
                // base layer - Active icon
                yield return _ActivePainter;

                // Superimpose state indicator
                switch (Description.ColorState)
                {
                    case EnumColorState.Green:
                        yield return MeterFramework.Gui.GuiUnitWithName._GreenPointPainter;
                        break;
                    case EnumColorState.Orange:
                        yield return MeterFramework.Gui.GuiUnitWithName._OrangePointPainter;
                        break;
                    case EnumColorState.Red:
                        yield return MeterFramework.Gui.GuiUnitWithName._RedPointPainter;
                        break;
                }
            }
        }
		
        /// <summary>
        /// Get enumeration of icon layers for InactiveIcon
        /// </summary>
        private IEnumerable<MeterFramework.Gui.Helpers.IconLayerPainter> InactiveIconLayers
        {
            get
            {
                // base layer - Inactive icon
                yield return _InactivePainter;
            }
        }
		
        /// <summary>
        /// Получить активное иконку для события MouseDown (при активном дереве)
        /// </summary>
        public override System.Drawing.Image ActiveIcon
        {
            get
            {
                // A new 24x24 image is composed on each read, with black treated as the
                // transparent colour.
                return MeterFramework.Gui.Helpers.IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, ActiveIconLayers);
            }
        }

        /// <summary>
        /// Получить иконку для события MouseDown (при неактивном дереве)
        /// </summary>
        public override System.Drawing.Image InactiveIcon
        {
            get
            {
                return MeterFramework.Gui.Helpers.IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, InactiveIconLayers);
            }
        }

        #endregion

        #region Core

        /// <summary>
        /// Получить ядерное представление прибора с сохранением состояния всех входов
        /// </summary>
        [Browsable(false)]
        public CoreB390Termometer CoreDevice { get; private set; }

        /// <summary>
        /// Получить ядерное представление прибора без сохранения состояния входа
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit { get { return CoreDevice; } }

		#endregion

        /// <summary>
        /// Позволяет получить входной канал термометра по его индексу в массиве входных каналов
        /// </summary>
        public GuiB390TermometerChannel ChannelAt(int iIndex) { return ChildAt(iIndex) as GuiB390TermometerChannel; }

        #region Прочие члены

        /// <summary>
        /// Создать входные каналы
        /// </summary>
        protected void CreateChannels()
        {
            // Always creates exactly four channels with ids "1" to "4"; ReadFromXml loads a fixed
            // child count, so this number must match saved files.
            for (int i = 0; i < 4; i++)
            {
                // The channel is not kept here; its constructor attaches it to this device, and
                // ChannelAt relies on that.
                new GuiB390TermometerChannel(this, i, GuiX.Resources.Str_Channel + " " + (i + 1).ToString(), (i + 1).ToString());
            }


            // The colours are assigned by position; indices 0 to 3 must exist, or ChannelAt
            // returns null and the assignment throws.
            ChannelAt(0).Color = System.Drawing.Color.Lime;
            ChannelAt(1).Color = System.Drawing.Color.Blue;
            ChannelAt(2).Color = System.Drawing.Color.Orange;
            ChannelAt(3).Color = System.Drawing.Color.Magenta;

        }

        #endregion

        // This is hidden from the property grid and always returns false.
        [Browsable(false)]
        public bool CheckConnection()
        {
            return false;
        }

        #region XML

        /// <summary>
        /// Сохранить настройки прибора в XML DOM элемент
        /// </summary>
        public override void WriteToXml(XmlNode dest)
        {
            // Сохранить общие свойства
            base.WriteToXml(dest);

            // Сохранить ссылки на дочерние объекты
            SaveChildsToXml(Childs, dest, "Channel");
        }

        /// <summary>
        /// Загрузить настройки прибора из XML DOM элемента
        /// </summary>
        public override void ReadFromXml(XmlNode src, string version)
        {
            // Загрузить общие свойства
            base.ReadFromXml(src, version);

            // Загрузить дочерние объекты
            LoadFixCountChildsFromXml(Childs, src, "Channel", version);
        }

        #endregion

        #region Обработка сообщений мыши

        // Menu order: delete, graph, properties.
        protected override void AddDefaultCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #endregion

        #region Bitmaps
        /// <summary>Active painter</summary>
        private static readonly ImagePainter _ActivePainter = new ImagePainter(GuiX.Resources.Meter_24px);

        /// <summary>Inactive painter</summary>
        private static readonly ImagePainter _InactivePainter = new ImagePainter(GuiUnit.DisableIcon(GuiX.Resources.Meter_24px, Color.Black));

        #endregion
    }
}
