using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  /// <summary>
  /// A host control that floaties dock into.
  /// </summary>
  public interface IDockingControl {
    Control Control { get; }
    DockManager Manager { get; set; }
    /// <summary>
    /// Placeholder shown where a dragged floaty would dock.
    /// </summary>
    Overlay Overlay { get; }
    IEnumerable<IFloaty> Floaties { get; }
    /// <summary>
    /// pt is in screen coordinates.
    /// </summary>
    bool HitTest (Point pt);
    void UpdateSize ();
    void Attach (Floaty floaty);
  }
}
