using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  /// <summary>
  /// Makes a plain control a docking host: keeps the floaties attached to it and its overlay, and
  /// asks the host to update its size through the events.
  /// </summary>
  public class DockingControlExtender : IDockingControl {
    private readonly List<IFloaty> _Floaties = new List<IFloaty>();
    private Overlay _Overlay;

    public DockingControlExtender (Control host) {
      if (host == null) {
        throw new ArgumentNullException("host");
      }
      Control = host;
    }

    public event EventHandler OnNeedUpdateSize;
    public event EventHandler OnNeedUpdateFloatiesSize;

    public Control Control { get; private set; }
    public DockManager Manager { get; set; }

    public Overlay Overlay {
      get {
        if (_Overlay == null) {
          _Overlay = new Overlay();
        }
        return _Overlay;
      }
    }

    public IEnumerable<IFloaty> Floaties { get { return _Floaties; } }

    public bool HitTest (Point pt) {
      return Control.Visible && Control.RectangleToScreen(Control.ClientRectangle).Contains(pt);
    }

    public void UpdateSize () {
      if (OnNeedUpdateSize != null) {
        OnNeedUpdateSize(this, EventArgs.Empty);
      }
    }

    public void Attach (Floaty floaty) {
      if (!_Floaties.Contains(floaty)) {
        _Floaties.Add(floaty);
      }
      if (OnNeedUpdateFloatiesSize != null) {
        OnNeedUpdateFloatiesSize(this, EventArgs.Empty);
      }
    }
  }
}
