/*
 * Back buffer that draws through GDI+ into a 32-bit ARGB Bitmap but copies it to the screen with
 * the Win32 SetDIBitsToDevice call, using a BITMAPINFO header built to describe the same pixel
 * block. DrawTo locks the bitmap bits, applies the target Graphics clip to its device context and
 * writes the pixels directly. Clone and GetPart reuse DrawTo to copy into the Graphics of a new
 * buffer.
 */
using System.Drawing.Imaging;
using Altalia.Themes;
using Altalia.WinAPI;

namespace Altalia.DoubleBufferPanel;

class DrawBufferRazorWinApi : DrawBufferGraphicsBased {

	Bitmap? _bitmap;
	WinApi.BITMAPINFO _BI;
	Graphics? _graphics;
	public DrawBufferRazorWinApi(Size size) : base(size) {
	}

	protected override void OnResize(Size oldSize, Size newSize) {
		if(_bitmap != null && oldSize == newSize) {
			return;
		}
		base.OnResize(oldSize, newSize);
		Clear();
	}

	public override DrawBuffer Clone() {
		DrawBufferRazorWinApi result = new DrawBufferRazorWinApi(this.Size);
		this.DrawTo(result.Graphics, new Rectangle(0, 0, this.Size.Width, this.Size.Height));
		return result;
	}

	public override DrawBuffer GetPart(Rectangle rect) {
		DrawBufferRazorWinApi result = new DrawBufferRazorWinApi(rect.Size);
		this.DrawTo(result.Graphics, new Rectangle(0, 0, rect.Width, rect.Height), rect);
		return result;
	}

	public override Graphics Graphics {
		get {
			if(_graphics == null) {
				if(_bitmap == null) {
					_bitmap = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppArgb);
					_BI = new WinApi.BITMAPINFO();
					_BI.biHeader.bihBitCount = 32;
					_BI.biHeader.bihPlanes = 1;
					_BI.biHeader.bihSize = 40;
					_BI.biHeader.bihWidth = this.Size.Width;
					// A negative height marks the pixel rows as stored top-down, matching the
					// order of Bitmap scan lines.
					_BI.biHeader.bihHeight = -this.Size.Height;
					// Four bytes per pixel, so a 100x50 buffer gives 20000.
					_BI.biHeader.bihSizeImage = (this.Size.Width * this.Size.Height) << 2;
				}
				_graphics = Graphics.FromImage(_bitmap);
			}

			return _graphics;
		}
	}

	public override void Clear() {
		base.Clear();
		this.Dispose();
	}


	public override void DrawTo(Graphics graphics, Rectangle destRect) {
		Rectangle srcRect = new Rectangle(new Point(0, 0), destRect.Size);
		this.DrawTo(graphics, destRect, srcRect);
	}
	public override void DrawTo(Graphics graphics, Rectangle destRect, Rectangle srcRect) {
		if(_bitmap == null) { return; }
		// For example, a bitmap height of 100 with source top 10 and height 20 gives Y = 70.
		srcRect.Y = _bitmap.Height - srcRect.Top - srcRect.Height; // v GDI koordinatach je stejne od dola nahoru, stejne jako BITMAP souradnice
		using(Region oldClip = graphics.Clip) {
			nint hRegn = oldClip.GetHrgn(graphics);
			// GetClipRgn copies into an existing region, so a placeholder region is created to
			// receive the device context's current clip for restoring afterwards.
			nint oldHRegn = WinApi.CreateRectRgn(0, 0, 1, 1);
			nint hdc = graphics.GetHdc();
			WinApi.GetClipRgn(hdc, oldHRegn);
			// Selects the GDI+ clip into the raw device context so the direct pixel copy respects
			// it.
			WinApi.SelectClipRgn(hdc, hRegn);
			BitmapData BitData = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			WinApi.SetDIBitsToDevice(hdc, destRect.X, destRect.Y, destRect.Width, destRect.Height, srcRect.X, srcRect.Y, 0, _bitmap.Height, BitData.Scan0, ref _BI, 0);
			_bitmap.UnlockBits(BitData);
			WinApi.SelectClipRgn(hdc, oldHRegn);
			WinApi.DeleteObject(hRegn);
			WinApi.DeleteObject(oldHRegn);
			graphics.ReleaseHdc(hdc);
		}
	}

	public override void Dispose() {
		if(_graphics != null) {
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
