/*
 * Back buffer that keeps its pixels in a GDI+ Bitmap, created at the current Size the first time
 * Graphics is read, and copies it out with Graphics.DrawImage. Clear and resize release the bitmap
 * and its Graphics, so the next drawing call starts on a fresh blank bitmap.
 */
using Altalia.Themes;

namespace Altalia.DoubleBufferPanel;
public class DrawBufferGdiPlus : DrawBufferGraphicsBased {
	Graphics _graphics;
	Bitmap _bitmap;
	bool _ownGraphics = true;

	public DrawBufferGdiPlus(Size size) : base(size) {
		_ownGraphics = true;
	}

	/// <summary>
	/// The given Graphics is used for drawing but is not disposed. A later Clear or resize drops it
	/// and switches to an own bitmap, and until such a bitmap exists DrawTo copies nothing.
	/// </summary>
	public DrawBufferGdiPlus(Graphics g, Size size) : base(size) {
		_graphics = g;
		_ownGraphics = false;
	}

	protected override void OnResize(Size oldSize, Size newSize) {
		// Keeping the same size while a bitmap is live leaves the contents untouched.
		if(_bitmap != null && oldSize == newSize) {
			return;
		}
		base.OnResize(oldSize, newSize);
		Clear();
	}

	public override Graphics Graphics {
		get {
			if(_graphics == null) {
				if(_bitmap == null) {
					_bitmap = new Bitmap(this.Size.Width, this.Size.Height);
				}
				_graphics = Graphics.FromImage(_bitmap);
				_ownGraphics = true;
			}
			return _graphics;
		}
	}

	public override void Clear() {
		base.Clear();
		this.Dispose();
	}

	public override DrawBuffer Clone() {
		DrawBufferGdiPlus result = new DrawBufferGdiPlus(this.Size);
		// Reads _bitmap directly; when it is null there is nothing to copy and the clone stays
		// empty.
		if(_bitmap != null) {
			result.Graphics.DrawImage(_bitmap, new Rectangle(0, 0, this.Size.Width, this.Size.Height));
		}
		return result;
	}

	public override DrawBuffer GetPart(Rectangle rect) {
		DrawBufferGdiPlus result = new DrawBufferGdiPlus(rect.Size);
		if(_bitmap != null) {
			result.Graphics.DrawImage(_bitmap, 0, 0, rect, GraphicsUnit.Pixel);
		}
		return result;
	}

	public override void DrawTo(Graphics graphics, Rectangle destRect) {
		if(_bitmap != null) {
			graphics.DrawImage(_bitmap, destRect);
		}
	}
	public override void DrawTo(Graphics graphics, Rectangle destRect, Rectangle srcRect) {
		if(_bitmap != null) {
			graphics.DrawImage(_bitmap, destRect, srcRect, GraphicsUnit.Pixel);
		}
	}

	public override void Dispose() {
		if(_graphics != null && _ownGraphics) {
			_graphics.Dispose();
		}
		_graphics = null;
		if(_bitmap != null) {
			_bitmap.Dispose();
		}
		_bitmap = null;
		base.Dispose();
	}

}
