/*
 * Defines the drawing-surface contract shared by the back-buffer kinds: a sized canvas with a
 * drawn flag, drawing calls that take theme descriptors, clip and transform control, and copying
 * of whole or partial contents to a Graphics or to a new buffer. The concrete overloads here only
 * repackage coordinates into Point or Rectangle form and forward to the abstract ones. Resizing
 * runs through the Size setter, which calls the virtual OnResize with the old and new size before
 * storing the new one, so an override still sees the previous value in Size.
 */
using System.Drawing.Drawing2D;
using Altalia.Themes;
using PointF = System.Drawing.PointF;

namespace Altalia.DoubleBufferPanel;

public abstract class DrawBuffer : IDisposable {
	/// <summary>
	/// Scopes a container to a using block: construction calls BeginContainer and Dispose calls
	/// EndContainer. For the Graphics-based buffers this undoes transform and clip changes made
	/// inside the block when it ends, and nested scopes must end in reverse order.
	/// </summary>
	public class Container : IDisposable {
		DrawBuffer _parent;
		public Container(DrawBuffer parent) {
			_parent = parent;
			this._parent.BeginContainer();
		}

		public void Dispose() {
			this._parent.EndContainer();
		}

	}
	private Size _size;
	/// <summary>
	/// OnResize and Clear reset this flag, and the owning panel sets it after copying the buffer to
	/// the screen. It therefore tells whether the current contents have been shown.
	/// </summary>
	protected bool _isDrawn = false;
	protected DrawBuffer(Size size) {
		// Assignment goes through the setter, so the virtual OnResize runs during construction,
		// before the derived constructor body.
		this.Size = size;
	}

	public Size Size {
		get { return _size; }
		set {
			// Only a size whose width and height are both zero or negative is rejected; for
			// example 0x10 is accepted.
			if(value.Width <= 0 && value.Height <= 0) {
				throw new ArgumentException("Invalid size", "value");
			}
			OnResize(_size, value);
			_size = value;
		}
	}
	protected virtual void OnResize(Size oldSize, Size newSize) {
		_isDrawn = false;
	}

	public virtual void Clear() {
		_isDrawn = false;
	}
	internal bool IsDrawn {
		get { return _isDrawn; }
		set {
			_isDrawn = value;
		}
	}

	public abstract DrawBuffer Clone();
	/// <summary>
	/// Returns a new buffer sized to rect that holds that region of this buffer's contents.
	/// </summary>
	public abstract DrawBuffer GetPart(Rectangle rect);

	/// <summary>Draws buffer to graphics.</summary>
	public abstract void DrawTo(Graphics graphics, Rectangle destRect);
	/// <summary>Draws buffer to graphics.</summary>
	public abstract void DrawTo(Graphics graphics, Rectangle destRect, Rectangle srcRect);

	public abstract void Dispose();

	public abstract SizeF MeasureString(string str, FontDescr fnt);
	public abstract int GetFontHeight(FontDescr fnt, bool horizontalText);

	public abstract float DpiX { get; }
	public abstract float DpiY { get; }

	internal abstract void BeginContainer();
	internal abstract void EndContainer();

	public abstract void TranslateTransform(float left, float top);

	public abstract void SetClip(Rectangle clip);
	public abstract void SetClip(RectangleF clip);
	public abstract void SetClip(Rectangle clip, CombineMode mode);
	public abstract void SetClip(RectangleF clip, CombineMode mode);

	public void DrawLine(PenDescr col, Point p1, Point p2) {
		DrawLine(col, p1.X, p1.Y, p2.X, p2.Y);
	}
	public void DrawLine(PenDescr col, PointF p1, PointF p2) {
		DrawLine(col, p1.X, p1.Y, p2.X, p2.Y);
	}
	public abstract void DrawLine(PenDescr col, int x1, int y1, int x2, int y2);
	public abstract void DrawLine(PenDescr col, float x1, float y1, float x2, float y2);
	public abstract void DrawLines(PenDescr col, Point[] points);

	public abstract void DrawRectangle(PenDescr col, Rectangle rect);
	public void DrawRectangle(PenDescr col, int x, int y, int width, int height) {
		DrawRectangle(col, new Rectangle(x, y, width, height));
	}
	public abstract void FillRectangle(BrushDescr col, Rectangle rect);
	public abstract void FillRectangle(BrushDescr col, RectangleF rect);
	public void FillRectangle(BrushDescr col, int x, int y, int width, int height) {
		FillRectangle(col, new Rectangle(x, y, width, height));
	}
	public void FillRectangle(BrushDescr col, float x, float y, float width, float height) {
		FillRectangle(col, new RectangleF(x, y, width, height));
	}

	public abstract void DrawEllipse(PenDescr col, Rectangle rect);
	public abstract void DrawEllipse(PenDescr col, RectangleF rect);
	public void DrawEllipse(PenDescr col, int x, int y, int width, int height) {
		DrawEllipse(col, new Rectangle(x, y, width, height));
	}
	public void DrawEllipse(PenDescr col, float x, float y, float width, float height) {
		DrawEllipse(col, new RectangleF(x, y, width, height));
	}
	public abstract void FillEllipse(BrushDescr col, Rectangle rect);
	public abstract void FillEllipse(BrushDescr col, RectangleF rect);
	public void FillEllipse(BrushDescr col, int x, int y, int width, int height) {
		FillEllipse(col, new Rectangle(x, y, width, height));
	}
	public void FillEllipse(BrushDescr col, float x, float y, float width, float height) {
		FillEllipse(col, new RectangleF(x, y, width, height));
	}

	public abstract void DrawString(string str, FontDescr fnt, BrushDescr col, int x, int y, StringFormat format);
	public abstract void DrawString(string str, FontDescr fnt, BrushDescr col, int x, int y);
	public void DrawString(string str, FontDescr fnt, BrushDescr col, Point point, StringFormat format) {
		DrawString(str, fnt, col, point.X, point.Y, format);
	}
	public abstract void DrawString(string str, FontDescr fnt, BrushDescr col, Rectangle clip, StringFormat format);

	public abstract void FillPolygon(BrushDescr col, Point[] pts, FillMode mode = FillMode.Alternate);
	public abstract void FillPolygon(BrushDescr col, PointF[] pts, FillMode mode = FillMode.Alternate);
	public abstract void DrawPolygon(PenDescr col, Point[] pts);
	public abstract void DrawAndFillPolygon(BrushDescr colFill, PenDescr colBorder, Point[] pts, FillMode mode = FillMode.Alternate);

	public abstract void DrawImageUnscaledAndClipped(Image image, Rectangle rect);

	public abstract void RotateTransform(float angle);

	public abstract SmoothingMode SmoothingMode { get; set; }
}
