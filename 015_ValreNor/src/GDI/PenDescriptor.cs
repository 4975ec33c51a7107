/*
 * Value key for PenCache describing a pen's colour, width and dash style; width must be above
 * zero, defaults are 1 and solid, and ToString gives text such as "Solid pen, 1pt, Color [Red]".
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValreNor.GDI {
  public struct PenDescriptor {
    public Color Color;
    public Single Width;
    public DashStyle DashStyle;

    public PenDescriptor (Color color, Single width, DashStyle style) {
      if (width <= 0) {
        throw new ArgumentOutOfRangeException("size");
      }
      Color = color;
      Width = width;
      DashStyle = style;
    }
    public PenDescriptor (Color color, Single width) : this(color, width, DashStyle.Solid) {
    }
    public PenDescriptor (Color color) : this(color, 1f, DashStyle.Solid) {
    }

    public Pen Create () {
      return new Pen(Color, Width) { DashStyle = DashStyle };
    }
    public override String ToString () {
      return String.Format("{0} pen, {1:0.#}pt, {2}", this.DashStyle, this.Width, this.Color);
    }
  }
}
