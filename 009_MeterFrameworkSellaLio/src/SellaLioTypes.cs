/*
 * Enumerations for meter device type codes and for per-model sensor types, channel modes and
 * current ranges.
 */
namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Типы устройств измерителя. 
    /// </summary>
    public enum EnumAMDeviceType : byte
    {
        /// <summary>
        /// The underlying type is byte. Codes run contiguously from 0x00 to 0x12.
        /// </summary>
        No = 0x00,
        B320_Oscilloscope = 0x01,        
        B330_AFG = 0x02,
        B340_LAG = 0x03,
        B380_ADC = 0x04,
        B360_Strain = 0x05,
        B361_ICP = 0x06,  
        B390_Thermo = 0x07,
        B382_Multimeter = 0x08,
        B362 = 0x09,
        B384_ADC = 0x0A,
        B362_Alm2 = 0x0B,
        B385_Multimeter = 0x0C,
        B386_ADC = 0x0D,
        B363_Alm2 = 0x0E,
        B391_Termo = 0x0F,
        B362_ICP = 0x10,
        B363_Strain = 0x11,
        Unknown = 0x12
    };

    /// <summary>
    /// Values are given explicitly, so reordering the members keeps their numbers.
    /// </summary>
    public enum EnumB362SensorType
    {
        Range15mV = 0,
        Range10mV = 1,
        User = 2,
    }

    public enum EnumB390SensorType
    {
        BuildIn = 0,
        PT100 = 1,
        Ktype = 2,
        Jtype = 3
    }


    /// <summary>
    /// Each mode has a fixed number from 0 to 3, so a stored or compared value keeps its meaning if
    /// members are reordered.
    /// </summary>
    public enum EnumB380ChannelMode
    {
        ADC = 0,
        CalcPeriod = 1,
        CalcDutyCycle = 2,
        CalcRange=3
    }

    public enum EnumB361SensorType
    {
        Range_5V = 0,
        Range_0_5_V = 1,
        Range_10V = 2,
        User = 3
    }

    public enum EnumB360SSensorType
    {
        Range40mV = 0,
        Range10mV = 1,        
    }

    /// <summary>
    /// Starts at 1 with no zero member, so default(EnumB382ChRange), as in an unset field, is 0 and
    /// matches neither range.
    /// </summary>
    public enum EnumB382ChRange
    {
        I_2mA = 1,
        I_2A = 2
    }
}
