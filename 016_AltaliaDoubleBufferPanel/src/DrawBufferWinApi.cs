/*
 * Back buffer held in a Win32 memory device context with a selected GDI bitmap. GDI+ drawing goes
 * through a Graphics opened on that DC, and copies to the screen, clones and parts use BitBlt.
 * GetMemDC creates the DC and bitmap together on first use, and Dispose releases them together;
 * Clear and resize also call Dispose.
 */
using Altalia.Themes;
using Altalia.WinAPI;

namespace Altalia.DoubleBufferPanel;

class DrawBufferWinApi : DrawBufferGraphicsBased {
	Graphics? _graphics;

	nint _memDC = IntPtr.Zero;
	nint _HBitmap = IntPtr.Zero;
	nint _HOldSelectedObj = IntPtr.Zero;
	public DrawBufferWinApi(Size size) : base(size) {
	}

	protected override void OnResize(Size oldSize, Size newSize) {
		if(oldSize == newSize && _memDC != IntPtr.Zero) { return; }
		base.OnResize(oldSize, newSize);
		Clear();
	}

	public override Graphics Graphics {
		get {
			if(_graphics == null) {
				_graphics = Graphics.FromHdc(this.GetMemDC());
			}
			return _graphics;
		}
	}

	public override void Clear() {
		base.Clear();
		Dispose();
	}

	public override DrawBuffer Clone() {
		DrawBufferWinApi result = new DrawBufferWinApi(this.Size);
		WinApi.BitBlt(result.GetMemDC(), 0, 0, this.Size.Width, this.Size.Height, _memDC, 0, 0, 0x00CC0020u);
		return result;
	}

	public override DrawBuffer GetPart(Rectangle rect) {
		DrawBufferWinApi result = new DrawBufferWinApi(rect.Size);
		WinApi.BitBlt(result.GetMemDC(), 0, 0, rect.Width, rect.Height, _memDC, rect.Left, rect.Top, 0x00CC0020u);
		return result;
	}

	public override void DrawTo(Graphics graphics, Rectangle destRect) {
		// The source starts at the buffer's top-left corner and takes the destination's size.
		Rectangle srcRect = new Rectangle(new Point(0, 0), destRect.Size);
		this.DrawTo(graphics, destRect, srcRect);
	}
	public override void DrawTo(Graphics graphics, Rectangle destRect, Rectangle srcRect) {
		if(_memDC == IntPtr.Zero) { return; }
		using(Region oldClip = graphics.Clip) {
			nint hRegn = oldClip.GetHrgn(graphics);
			nint oldHRegn = WinApi.CreateRectRgn(0, 0, 1, 1);
			nint hdc = graphics.GetHdc();
			WinApi.GetClipRgn(hdc, oldHRegn);
			WinApi.SelectClipRgn(hdc, hRegn);
			WinApi.BitBlt(hdc, destRect.X, destRect.Y, destRect.Width, destRect.Height, _memDC, srcRect.X, srcRect.Y, 0x00CC0020u);
			WinApi.SelectClipRgn(hdc, oldHRegn);
			WinApi.DeleteObject(hRegn);
			WinApi.DeleteObject(oldHRegn);
			graphics.ReleaseHdc(hdc);
		}
	}


	nint GetMemDC() {
		if(_memDC == IntPtr.Zero) {
			// The DC is compatible with the screen. A blank Bitmap of the current Size is
			// converted to a GDI bitmap and then disposed, since only the HBITMAP is kept.
			_memDC = WinApi.CreateCompatibleDC(IntPtr.Zero);
			using(var bitmap2 = new Bitmap(this.Size.Width, this.Size.Height)) {
				_HBitmap = bitmap2.GetHbitmap();
				// The object this replaces is saved so Dispose can select it back before deleting
				// the bitmap.
				_HOldSelectedObj = WinApi.SelectObject(_memDC, _HBitmap);
			}
		}
		return _memDC;
	}
	public override void Dispose() {
		// The Graphics wraps the memory DC, so it is disposed first, before the DC and its bitmap
		// are released.
		if(_graphics != null) {
			_graphics.Dispose();
		}
		_graphics = null;
		if(_HOldSelectedObj != IntPtr.Zero && _memDC != IntPtr.Zero) {
			WinApi.SelectObject(_memDC, _HOldSelectedObj);
		}
		_HOldSelectedObj = IntPtr.Zero;
		if(_HBitmap != IntPtr.Zero) {
			WinApi.DeleteObject(_HBitmap);
		}
		_HBitmap = IntPtr.Zero;
		if(_memDC != IntPtr.Zero) {
			WinApi.DeleteDC(_memDC);
		}
		_memDC = IntPtr.Zero;

		base.Dispose();
	}


}
