namespace ValreNor
{
    /// <summary>
    /// Угол прямоугольника. The values index the places of WindowsLib.GetDockPlaces, so the order is fixed.
    /// </summary>
    public enum EnumCorner
    {
        LeftTop = 0,
        RightTop = 1,
        LeftBottom = 2,
        RightBottom = 3
    }
}
