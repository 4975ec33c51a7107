namespace ValreNor.IO
{
    /// <summary>
    /// Result of checking a received packet (BytePacket, SmallBytePacket) or an EEPROM image.
    /// </summary>
    public enum EnumParseResult
    {
        OK,
        ErrorLength,
        ErrorMagicByte,
        ErrorVersion,
        ErrorCrc,
        All_0,
        All_FF,
    }
}
