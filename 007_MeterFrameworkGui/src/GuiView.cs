/*
 * Holds one process-wide view setting in a static property.
 */
namespace MeterFramework.Gui
{
    public class GuiView
    {
        public static EnumGuiView View { get; set; }
    }
}
