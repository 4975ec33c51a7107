using System.Drawing;

namespace ValreNor.DockExtension {
  /// <summary>
  /// A panel that can float out of its docking host and dock back.
  /// </summary>
  public interface IFloaty {
    Rectangle Bounds { get; }
    bool IsFloating { get; }
    Point Location { get; set; }
    void Close ();
  }
}
