/*
 * Hosts a Windows Forms panel that paints from an off-screen DrawBuffer instead of the built-in
 * double buffering. The DrawBuffer property creates the buffer lazily at the client size, and
 * OnResize keeps it in step with the client area. Drawing code renders into the buffer, and
 * OnPaint copies it to the screen unless ManualDraw hands painting over to the Paint handlers.
 * Changing DrawType throws the current buffer away, so the next access builds one of the new kind.
 */
using System.ComponentModel;

namespace Altalia.DoubleBufferPanel;

// Panels with DoubleBuffere = true doesn't support transparency of child panels 
// => instead DoubleBuffered = false and inner buffer from DrawBuffer.
public class DoubleBufferPanel : System.Windows.Forms.Panel {
	bool _manualDraw;
	DrawBuffer? _drawBuffer;
	DrawBufferType _drawType = DrawBufferType.WinApi;
	public DoubleBufferPanel() {
		base.DoubleBuffered = false;
		base.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		base.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
		// UpdateStyles applies the changed style bits to the existing window.
		base.UpdateStyles();
	}

	[Description("Get or set if this panel will be completely redrawn in Paint delegate call. "
		+ "Use this feature if you want to draw dynamic overlay objects over this panel. "
		+ "To avoid complete panel redraw, you would draw them directly on screen (e.Graphics) instead of buffer of this panel (DrawBuffer.Graphics)."
	)]
	public bool ManualDraw {
		get { return _manualDraw; }
		set { _manualDraw = value; }
	}

	[DefaultValue(DrawBufferType.WinApi)]
	public DrawBufferType DrawType {
		get { return _drawType; }
		set {
			if(_drawType != value) {
				_drawType = value;
				if(_drawBuffer != null) {
					_drawBuffer.Dispose();
				}
				// The next DrawBuffer access rebuilds an empty buffer at the current ClientSize,
				// so anything drawn before the switch is lost.
				_drawBuffer = null;
			}
		}
	}
	public DrawBuffer? DrawBuffer {
		get {
			if(_drawBuffer == null) {
				// An unknown enum value leaves the buffer null. Mono has no gdi32, so it always
				// takes the GDI+ buffer.
				if(_drawType == DrawBufferType.GDIPlus || Type.GetType("Mono.Runtime") != null) {
					_drawBuffer = new DrawBufferGdiPlus(this.ClientSize);
				} else if(_drawType == DrawBufferType.WinApi) {
					_drawBuffer = new DrawBufferWinApi(this.ClientSize);
				} else if(_drawType == DrawBufferType.RazorWinApi) {
					_drawBuffer = new DrawBufferRazorWinApi(this.ClientSize);
				}
			}
			return _drawBuffer;
		}
	}
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool IsDrawn {
		get {
			return this.DrawBuffer.IsDrawn;
		}
		set {
			// Outside ManualDraw mode OnPaint sets the flag itself around each copy, so writes
			// from outside are ignored.
			if(_manualDraw) {
				this.DrawBuffer.IsDrawn = value;
			}
		}
	}

	public void Clear() {
		if(_drawBuffer != null) {
			_drawBuffer.Clear();
		}
	}
	/// <summary>Draws back buffer to graphics</summary>
	public void DrawTo(Graphics destGraphics, Rectangle destRect) {
		this.DrawBuffer.DrawTo(destGraphics, destRect);
	}
	/// <summary>Draws back buffer to graphics, destination rectangle and source rectangle.</summary>
	public void DrawTo(Graphics destGraphics, Rectangle destRect, Rectangle srcRect) {
		this.DrawBuffer.DrawTo(destGraphics, destRect, srcRect);
	}

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint(e);

		if(base.DesignMode) {
			e.Graphics.Clear(this.BackColor);
		}

		// if is not ManualDraw then constructed back buffer is drawn
		if(_manualDraw || (e.ClipRectangle.IsEmpty || _drawBuffer == null)) {
			return;
		}

		// The flag is false while the copy runs and becomes true once the buffer has reached the
		// screen.
		_drawBuffer.IsDrawn = false;
		_drawBuffer.DrawTo(e.Graphics, this.ClientRectangle);
		_drawBuffer.IsDrawn = true;
	}

	protected override void OnResize(EventArgs eventargs) {
		base.OnResize(eventargs);
		// A 0x0 client area, as when the window is minimized, is skipped because DrawBuffer.Size
		// throws when width and height are both non-positive. The first non-empty resize also
		// creates the buffer through the getter.
		if(!this.ClientRectangle.Size.IsEmpty) {
			this.DrawBuffer.Size = this.ClientRectangle.Size;
		}
	}

	protected override void OnPaintBackground(PaintEventArgs e) {
		// Background painting is left out, so the area is filled only by the buffer copy in
		// OnPaint or by the Paint handlers.
		return;
	}

	protected override void Dispose(bool disposing) {
		if(disposing) {
			if(_drawBuffer != null) {
				_drawBuffer.Dispose();
			}
		}
		base.Dispose(disposing);
	}
}
