namespace MeterFramework.Gui.Helpers
{
    /// <summary>
    /// Определяет, какой элемент управления будет закреплен за крайним левым положением курсора.
    /// </summary>
    public enum EnumAttachedXTool
    {
        /// <summary>
        /// Закреплено за А-курсором.
        /// </summary>
        A,

        /// <summary>
        /// Закреплено за Б-курсором.
        /// </summary>
        B
    }
}
