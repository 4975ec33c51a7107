using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  /// <summary>
  /// Placeholder drawn among the host's children where a dragged floaty would dock. Setting
  /// DockingControl moves it into that host (null takes it out).
  /// </summary>
  public class Overlay : Form {
    private IDockingControl _DockingControl;

    public Overlay () {
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      BackColor = SystemColors.ControlLight;
    }

    public IDockingControl DockingControl {
      get { return _DockingControl; }
      set {
        _DockingControl = value;
        Parent = value == null ? null : value.Control;
      }
    }

    protected override void OnPaint (PaintEventArgs e) {
      base.OnPaint(e);
      using (Pen pen = new Pen(SystemColors.Highlight, 2) { DashStyle = DashStyle.Dash }) {
        e.Graphics.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
      }
    }
  }
}
