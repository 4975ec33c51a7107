/*
 * Base class for the GUI signal shapes. Each subclass keeps the owning GuiVirtualDevice, whose
 * Units it uses for formatting, and supplies the core object that the device assigns to
 * CoreVirtualDevice.GeneratedSignal.
 */
using System.ComponentModel;
using MeterFramework.Core.VirtualDevice;

namespace MeterFramework.Gui.VirtualDevice
{
    /// <summary>
    /// Представляет расширенную информацию об объекте, который может быть сигналом, формируемым виртуальным устройством
    /// </summary>
    [LocalizationResource(typeof(MeterFramework.Gui.Localization.StrResources))]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public abstract class GuiVirtualSignalExtender
    {
        public GuiVirtualSignalExtender(GuiVirtualDevice dev)
        {
            Device = dev;
        }

        [Browsable(false)]
        public abstract IVirtualSignalExtender CoreExtender { get; }

        /// <summary>
        /// Hidden from the property grid and set only in the constructor.
        /// </summary>
        [Browsable(false)]
        public GuiVirtualDevice Device { get; private set; }
    }
}
