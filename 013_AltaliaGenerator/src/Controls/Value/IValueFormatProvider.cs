/*
 * Two-way conversion between a numeric value and its displayed text.
 */
namespace Altalia.Generator.Controls.Value
{
    public interface IValueFormatProvider
    {
        string ValueToString(double value);
        double ValueFromString(string text);
    }
}
