/*
 * Describes a font by family name, point size and style as a value key for FontCache; the
 * constructors reject a null or empty name and a size of zero or less before Create builds a Font.
 */
using System;
using System.Drawing;

namespace ValreNor.GDI {
  public struct FontDescriptor {
    public String FamilyName;
    public Single Size;
    public FontStyle Style;

    public FontDescriptor (String name, Single size) : this(name, size, FontStyle.Regular) {
    }
    public FontDescriptor (String name, Single size, FontStyle style) {
      if (String.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (size <= 0) {
        throw new ArgumentOutOfRangeException("size");
      }
      FamilyName = name;
      Size = size;
      Style = style;
    }
    public FontDescriptor (Font font) : this(font.Name, font.Size, font.Style) {
    }

    public Font Create () {
      return new Font(FamilyName, Size, Style);
    }
    public override String ToString () {
      return String.Format("{0} {1}, {2:0.#}pt", this.Style, this.FamilyName, this.Size);
    }
  }
}
