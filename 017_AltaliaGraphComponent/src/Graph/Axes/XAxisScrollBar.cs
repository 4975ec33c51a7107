using System;
using System.Windows.Forms;
using Altalia.Signals;

namespace Altalia.GraphComponent.Graph.Axes
{
internal class XAxisScrollBar : HScrollBar
{
    private GraphControlImpl _impl;

    public XAxisScrollBar()
    {
        Scroll += OnScroll;
    }

    public void AttachTo(GraphControlImpl impl)
    {
        if (impl == null || _impl != null) return;
        _impl = impl;

        UpdateState();
    }

    /// <summary> Получает и устанавливает параметры скроллбара</summary>
    /// <remarks>
    /// Размер скролла ограничен значением int.MaxValue из-за ограничения скроллбара на это значение.
    /// Если получается число огромное, то на скролл заносим ближайшее число кратное числу отрисовываемых за раз пикселей.
    /// Кратность считаем, чтобы не происходило постоянное перерисовывание из-за округления.
    /// </remarks>
    public void UpdateState()
    {
        RectD viewRect = _impl.GetWorldViewRect();
        //  Нельзя нормально вычислить смещения, поэтому отключаем скроллбар
        Enabled = viewRect != null;

        if (viewRect == null) return;

        // В то время как графики динамически меняют размер, координаты устанавливаются некорректно.
        if (Width != _impl.GraphSize.Width) return;

        int width = _impl.GraphBound.Width;

        double viewWidth = Width;
        // The scroll range is the world view width plus a margin of GraphBound on each side.
        double size = viewRect.Width + width * 2;
        double scrollValue = width - viewRect.Left;

        //  Если значения большие, то ужимаем
        int cMaximum = Int32.MaxValue;
        // The scrollbar holds only int values; large ranges are divided by a whole factor, e.g.
        // 5e9 uses a factor of 3. Rounding to a whole factor avoids endless redraws.
        if (size > cMaximum)
        {
            double mult = Math.Ceiling(size / cMaximum);
            viewWidth /= mult;
            size /= mult;
            scrollValue /= mult;
        }

        Maximum = (int) Math.Round(size);
        LargeChange = (int) Math.Round(viewWidth);

        Enabled = Maximum > LargeChange;

        Value = Enabled ? Math.Min(Math.Max((int) Math.Round(scrollValue), 0), Maximum) : 0;
    }

    /// <summary>Пусть скроллбар продвинет отображение по этой оси на указанное число пикселей</summary>
    public void DoScroll(double pixels)
    {
        _impl.ScrollByX(pixels);
    }

    public void DoScrollHome()
    {
        _impl.ScrollByX(-_impl.GetWorldViewRect().Width);
    }

    public void DoScrollEnd()
    {
        _impl.ScrollByX(_impl.GetWorldViewRect().Width);
    }

    private void OnScroll(object sender, ScrollEventArgs e)
    {
        if (Maximum <= 0) return;

        RectD viewRect = _impl.GetWorldViewRect();
        if (viewRect == null) return;

        // While the graph is resizing the widths disagree and the offsets would be wrong.
        if (Width != _impl.GraphSize.Width) return;

        switch (e.Type)
        {
            case ScrollEventType.LargeDecrement:
            case ScrollEventType.LargeIncrement:
                DoScroll((e.NewValue > e.OldValue ? Width / 2 : -Width / 2));
                break;
            case ScrollEventType.SmallDecrement:
            case ScrollEventType.SmallIncrement:
            case ScrollEventType.ThumbPosition:
            case ScrollEventType.ThumbTrack:
                // Converts scrollbar units back to pixels using the same scale factor as
                // UpdateState.
                double graphWidth = Math.Max(1, (viewRect.Width + _impl.GraphBound.Width * 2) / Maximum);
                DoScroll((e.NewValue - e.OldValue) * graphWidth);
                break;
            case ScrollEventType.First:
                DoScrollHome();
                break;
            case ScrollEventType.Last:
                DoScrollEnd();
                break;
            default:
                break;
        }
    }
}
}
