/*
 * Cache key for a solid brush of one colour; Create builds it.
 */
using System.Drawing;

namespace ValreNor.GDI {
  public struct BrushDescriptor {
    public Color Color;
    public BrushDescriptor (Color color) {
      Color = color;
    }
    public Brush Create () {
      return new SolidBrush(Color);
    }
  }
}
