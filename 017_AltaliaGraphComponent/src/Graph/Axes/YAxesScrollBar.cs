/*
 * Horizontal scroll bar that pans the Y-axes panel when the axes need more width than the panel
 * has. AttachTo must come first: it stores the control implementation and both panels, then calls
 * UpdateState, and a second attach is ignored. Value is mirrored into YAxesScrollOffset, and each
 * scroll redraws the header, when visible, and the axes into their buffers before refreshing them.
 */
using System;
using System.Windows.Forms;

namespace Altalia.GraphComponent.Graph.Axes
{
internal class YAxesScrollBar : HScrollBar
{
    private GraphControlImpl _impl;
    private DoubleBufferPanel.DoubleBufferPanel _yHeadPanel;
    private DoubleBufferPanel.DoubleBufferPanel _yAxesPanel;

    public YAxesScrollBar()
    {
        Scroll += OnScroll;
    }

    public void AttachTo(GraphControlImpl impl, DoubleBufferPanel.DoubleBufferPanel yHeadPanel, DoubleBufferPanel.DoubleBufferPanel yAxesPanel)
    {
        if (impl == null || yHeadPanel == null || yAxesPanel == null)
            throw new ArgumentNullException();
        if (_impl != null) return;

        _impl = impl;
        _yHeadPanel = yHeadPanel;
        _yAxesPanel = yAxesPanel;

        UpdateState();
    }

    /// <summary>Подстройка состояния полоски прокрутки (видима/невидима, размер ползунка и т.д.)</summary>
    public void UpdateState()
    {
        if (_impl == null) return; // a resize during InitializeComponent comes before AttachTo
        int yAxesPanelPrefferedWidth = _impl.GetYAxesPanelPrefferedWidth(_yAxesPanel.DrawBuffer);
        int panelWidth = _yAxesPanel.Width;
        Enabled = yAxesPanelPrefferedWidth > panelWidth;

        if (!Enabled)
        {
            Value = Maximum = 0;
        }
        else
        {
            Maximum = yAxesPanelPrefferedWidth;
            LargeChange = panelWidth;
            // An arrow click moves by the average width per visible axis.
            SmallChange = yAxesPanelPrefferedWidth / _impl.Axes.CountVisible;

            // The kept position is clamped so the view cannot pass the right edge; with preferred
            // width 300 and panel 200 it is at most 100.
            Value = Math.Min(Value, Math.Max(0, yAxesPanelPrefferedWidth - panelWidth));
        }

        _impl.YAxesScrollOffset = Value;
    }

    private void OnScroll(object sender, ScrollEventArgs e)
    {
        // Scrolls during disposal or without a position change are ignored.
        if (IsDisposed || Disposing || e.OldValue == e.NewValue) return;

        _impl.YAxesScrollOffset = e.NewValue;

        if (_impl.Header.Visible)
        {
            _impl.DrawYHead(_yHeadPanel.DrawBuffer, _yHeadPanel.ClientRectangle);
            _yHeadPanel.Refresh();
        }
        _impl.DrawYAxes(_yAxesPanel.DrawBuffer, _yAxesPanel.ClientRectangle);
        _yAxesPanel.Refresh();
    }
}
}
