namespace ValreNor.IO
{
    /// <summary>
    /// Сжатие файла: Auto detects gzip by its signature.
    /// </summary>
    public enum EnumFileCompression
    {
        Auto,
        NoCompression,
        GZip
    }
}
