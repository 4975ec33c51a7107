using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using MeterFramework.Core;
using MeterFramework.Gui;
using ValreNor;
using System.Drawing;
using MeterFramework.Gui.Helpers;
using MeterFramework.SellaLio.Helpers;
using MeterFramework.Gui.Localization;

using GuiX = MeterFramework.SellaLio;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Базовый класс для ADC
    /// </summary>
    [LocalizationResourceAttribute(typeof(StrResources))]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiADCBase : GuiUnitWithName
    {
        #region Fields & Properties

        // Декоратор устройства
        private GuiDescription _Description;

        // Многоконтактный интерфейс связи
        private GuiMultiTransport _multiTransport;

        #endregion

        #region Init / Clone

        /// <summary>
        /// Создает новое пользовательское представление устройства
        /// </summary>
        public GuiADCBase(GuiMeasurement measurement, CoreADCBase adc)
            : base(measurement)
        {
            // The base constructor has already received measurement by this point, so this check
            // guards only the code below.
            if (measurement == null)
                throw new ArgumentNullException("measurement");

            // CoreDevice, the decorator and the transport wrapper are all built from adc, so it
            // must not be null.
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
            // The initial name equals the short type, so a new device shows its type in the tree
            // until renamed.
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
            // Unsubscribing happens before the base disposal and while CoreDevice still backs
            // CoreUnit. After CoreDevice is set to null, CoreUnit returns null.
            if (disposing)
            {
                // Отписаться от сообщений системы
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            // The core device is released last, after the base has disposed the children that may
            // still refer to it.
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
        /// Настройки многоконтактного интерфейса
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

        #region Синхронизация

        /// <summary>
        /// Настройки синхронизации
        /// </summary>
        [Category("Settings")]
        [Localizable(true)]
        public GuiSynchSettings SynchSettings { get { return new GuiSynchSettings(CoreDevice.CurrentSynchSettings); } }

        #endregion

        #region Core

        /// <summary>
        /// Получить ядерное представление прибора с сохранением состояния всех входов
        /// </summary>
        [Browsable(false)]
        public CoreADCBase CoreDevice { get; private set; }

        /// <summary>
        /// Получить ядерное представление прибора без сохранения состояния входа
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit { get { return CoreDevice; } }

        #endregion
        #region GUI

        /// <summary>
        /// Get enumeration of Icon layers for ActiveIcon
        /// </summary>
        private IEnumerable<MeterFramework.Gui.Helpers.IconLayerPainter> ActiveIconLayers
        {
            // The layers are yielded from bottom to top: first the base icon, then at most one
            // state point over it.
            get
            {
                // base layer - Active icon
                yield return _ActivePainter;

                // Superimpose state indicator
                switch (Description.ColorState)
                {
                    // Any ColorState not listed here adds no indicator, so the icon is the plain
                    // base image.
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
            // The inactive icon never carries a state indicator.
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
                // A new 24x24 image is composed on every read; Color.Black is passed as the colour
                // treated as transparent, matching the colour used by DisableIcon for the inactive
                // image.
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

        #region Каналы ADC

        /// <summary>
        /// Позволяет получить входной канал ADC по его индексу в массиве входных каналов
        /// </summary>
        public GuiADCBaseChannel ChannelAt(int iIndex) { return ChildAt(iIndex) as GuiADCBaseChannel; }

        /// <summary>
        /// Создать входные каналы (переопределяется в производных классах)
        /// </summary>
        protected virtual void CreateChannels() { }

        #endregion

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

        /// <summary>
        /// Commands are listed in menu order: delete, graph, properties.
        /// </summary>
        protected override void AddDefaultCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #endregion

        #region Bitmaps
        /// <summary>Active painter</summary>
        private static readonly ImagePainter _ActivePainter = new ImagePainter(MeterFramework.SellaLio.Properties.Resources.Meter_24px);

        /// <summary>Inactive painter</summary>
        private static readonly ImagePainter _InactivePainter = new ImagePainter(GuiUnit.DisableIcon(MeterFramework.SellaLio.Properties.Resources.Meter_24px, Color.Black));

        #endregion
    }
}
