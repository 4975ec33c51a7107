using System;
using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;
using System.ComponentModel;
using System.Xml;
using System.Runtime.InteropServices;

using GuiX = MeterFramework.SellaLio;
using MeterFramework.Gui.Localization;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Пользовательское представление устройства
    /// </summary>
    [LocalizationResourceAttribute(typeof(StrResources))]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [Guid("4225CED0-A866-4D31-B166-A3F1D6EE425C")]
    public class GuiB382Meter : GuiUnitWithName
    {
        // Декоратор устройства
        private GuiDescription _description;

        #region Init / Clone

        /// <summary>
        /// Создает новое пользовательское представление устройства
        /// </summary>
        public GuiB382Meter(GuiMeasurement measurement, CoreB382Meter meter)
            : base(measurement)
        {
            // The base constructor has already run with measurement by the time this check
            // executes, so a null measurement may fail inside the base before this exception is
            // thrown.
            if (measurement == null)
                throw new ArgumentNullException("measurement");

            // The meter becomes CoreDevice, which everything later in the constructor reads, so it
            // must be rejected before any of those steps.
            if (meter == null)
                throw new ArgumentNullException("meter");

            // Создать прибор
            CoreDevice = meter;

            // Декоратор
            _description = new GuiDescription(CoreDevice.Description);

            // Это поле не отображается в дереве, но это свойство
            // высветится в панели свойств
            _ObjectType = _description.ShortType;
            // The tree name starts out equal to the device's short type, so a freshly added meter
            // shows its type until the user renames it.
            _Name = _description.ShortType;

            // Создать входы
            CreateChannels();

            // Установить тему объекта
            ApplyTheme(Measurement.Theme);

            // Подписаться на сообщения сиситемы
            this.CoreUnit.OnCoreUnitChanged += this.CoreUnit_OnSettingsChanged;
        }

        /// <summary>
        /// Создает новое пользовательское представление устройства
        /// </summary>
        public GuiB382Meter(GuiMeasurement measurement)
            : this(measurement, 
                new CoreB382Meter(measurement.CoreScheme, 
                    new ValreNor.Transport.TypeProtocol[] {
                        ValreNor.Transport.TypeProtocol.FTDI,
                        ValreNor.Transport.TypeProtocol.USB2,
                        ValreNor.Transport.TypeProtocol.TCP }))
        {
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Освободить занятые ресурсы
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing happens before the base disposal and while CoreDevice is still set,
            // because CoreUnit returns CoreDevice and would be null afterwards.
            if (disposing)
            {
                // Отписаться от сообщений системы
                this.CoreUnit.OnCoreUnitChanged -= this.CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);

            // The core device is disposed only after the base disposal, so child channels torn
            // down by the base can still reach it. Setting it to null makes CoreUnit return null
            // from then on.
            if (disposing)
            {
                // Удалить связанный объект
                CoreDevice.Dispose();
                CoreDevice = null;
            }
        }

        #endregion

        #region Core

        /// <summary>
        /// Получить ядерное представление прибора с сохранением состояния всех входов
        /// </summary>
        [Browsable(false)]
        public CoreB382Meter CoreDevice { get; private set; }

        /// <summary>
        /// Получить ядерное представление прибора без сохранения состояния входа
        /// </summary>
        [Browsable(false)]
        public override CoreUnit CoreUnit { get { return CoreDevice; } }

        #endregion

        /// <summary>
        /// Creates the four channels in a fixed order: indices 0 and 1 are voltage channels and 2
        /// and 3 are current channels. ReadFromXml loads a fixed count of children, so this order
        /// and count must match what was saved.
        /// </summary>
        private void CreateChannels()
        {
            int iIndex = 0;
            // The channel is not stored here, so its constructor is expected to attach it to this
            // device; ChannelAt below relies on that to find it. Index 0 gets the label suffix and
            // id "1".
            new GuiB382ChannelU(this, iIndex, GuiX.Properties.Resources.Str_Channel + " " + (iIndex + 1).ToString(), (iIndex + 1).ToString());

            iIndex += 1;
            new GuiB382ChannelU(this, iIndex, GuiX.Properties.Resources.Str_Channel + " " + (iIndex + 1).ToString(), (iIndex + 1).ToString());

            iIndex += 1;
            new GuiB382ChannelI(this, iIndex, GuiX.Properties.Resources.Str_Channel + " " + (iIndex + 1).ToString(), (iIndex + 1).ToString());

            iIndex += 1;
            new GuiB382ChannelI(this, iIndex, GuiX.Properties.Resources.Str_Channel + " " + (iIndex + 1).ToString(), (iIndex + 1).ToString());

            // The colours are set by position after all four channels exist; ChannelAt returns
            // null for a non-GuiB382Channel child, so changing the channel count or types requires
            // changing these lines too.
            ChannelAt(0).Color = System.Drawing.Color.Lime;
            ChannelAt(1).Color = System.Drawing.Color.Blue;
            ChannelAt(2).Color = System.Drawing.Color.Orange;
            ChannelAt(3).Color = System.Drawing.Color.Magenta;
        }

        /// <summary>
        /// Позволяет получить входной канал прибора по его индексу в массиве входных каналов
        /// </summary>
        public GuiB382Channel ChannelAt(int iIndex) { return ChildAt(iIndex) as GuiB382Channel; }

        #region Общие настройки

        /// <summary>
        /// Декоратор
        /// </summary>
        [Category("Common")]
        [Localizable(true)]
        public GuiDescription Description { get { return _description; } }

        #endregion

        #region Настройки измерений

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
        /// The context menu order follows the order of adding: delete, show signals on a new graph,
        /// then the properties panel.
        /// </summary>
        protected override void AddDefaultCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #endregion
    }
}
