using Altalia.GraphComponent.ValueTypes;

namespace Altalia.GraphComponent.Graph.Axes
{
/// <summary> Описывает видимый диапазон  оси координат</summary>
public struct AxisViewState
{
    /// <summary>
    /// Half of the double range, so that later arithmetic on these bounds cannot overflow to
    /// infinity.
    /// </summary>
    private static readonly RangeD _valid = new RangeD(-double.MaxValue / 2, +double.MaxValue / 2);

    /// <summary> Ссылка на ось координат</summary>
    public readonly Axis Axis;

    /// <summary>Левое значение осевой координаты в видимом диапазоне</summary>
    public readonly double MinValue;

    /// <summary>Правое значения осевой координаты в видимом диапазоне</summary>
    public readonly double MaxValue;

    /// <summary> Инициализирует объект, сохраняя текущее состояние</summary>
    /// <param name="axis">Ось для которой инициализируется объект</param>
    public AxisViewState(Axis axis)
    {
        Axis = axis;
        // Position Bound maps to MaxValue and Length - Bound maps to MinValue, so screen direction
        // runs opposite to value here.
        MaxValue = axis.ScreenToValue(axis.Bound);
        MinValue = axis.ScreenToValue(axis.Length - axis.Bound);
    }

    /// <summary> Проверяет, описывает ли этот объект существующую ось</summary>
    /// <returns>true, если всё хорошо, false, если объект к оси не привязан</returns>
    public bool Valid => Axis != null && !Axis.Disposed && _IsValid(MaxValue) && _IsValid(MinValue);

    /// <summary> Восстанавливает состояние оси координат</summary>
    public void Restore()
    {
        Axis.ViewState = this;
    }

    private static bool _IsValid(double value)
    {
        return _valid.Contains(value);
    }
}
}
