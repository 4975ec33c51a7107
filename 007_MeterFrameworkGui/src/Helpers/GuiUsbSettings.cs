/*
 * Declares an empty settings class with only a parameterless constructor.
 */
using ValreNor.Xml;
using System.ComponentModel.Design;

namespace MeterFramework.Gui.Helpers
{
    class GuiUsbSettings
    {
        public GuiUsbSettings()
        {
        }
    }
}
