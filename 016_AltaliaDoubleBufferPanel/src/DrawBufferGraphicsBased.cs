/*
 * Implements the drawing, measuring, clipping and transform members of DrawBuffer on a GDI+
 * Graphics supplied by the abstract Graphics property, which each derived buffer creates lazily
 * over its own surface. On each call, pen, brush and font descriptors are turned into GDI+ objects
 * through the global Themes caches, and the call is then forwarded unchanged. Because these
 * members read Graphics, even a DPI query or a text measurement makes the derived buffer allocate
 * its surface. Containers are kept on a stack, so nested BeginContainer and EndContainer calls
 * restore graphics state in reverse order.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Altalia.Themes;

namespace Altalia.DoubleBufferPanel;

public abstract class DrawBufferGraphicsBased : DrawBuffer {
	/// <summary>
	/// Holds the state tokens returned by Graphics.BeginContainer, newest on top, to be handed back
	/// to EndContainer.
	/// </summary>
	readonly Stack<GraphicsContainer> _GraphicContainers = new Stack<GraphicsContainer>();
	protected DrawBufferGraphicsBased(Size size) : base(size) {
	}

	public override SizeF MeasureString(string str, FontDescr fnt) {
		var fontCache = Altalia.Themes.FontCache.Global.Get(fnt);
		return this.Graphics.MeasureString(str, fontCache);
	}

	public override int GetFontHeight(FontDescr fnt, bool horizontalText) {
		// Returns the height of a measured "X" rounded up, so 13.2 becomes 14; horizontalText does
		// not change the result.
		return (int)System.Math.Ceiling(this.MeasureString("X", fnt).Height);
	}

	public override float DpiX {
		get { return this.Graphics.DpiX; }
	}
	public override float DpiY {
		get { return this.Graphics.DpiY; }
	}

	internal override void BeginContainer() {
		this._GraphicContainers.Push(this.Graphics.BeginContainer());
	}

	internal override void EndContainer() {
		// An EndContainer without a matching BeginContainer is ignored rather than popping an
		// empty stack.
		if(this._GraphicContainers.Count == 0) {
			return;
		}
		this.Graphics.EndContainer(this._GraphicContainers.Pop());
	}

	protected override void OnResize(Size oldSize, Size newSize) {
		base.OnResize(oldSize, newSize);
		_isDrawn = false;
	}

	public override void Clear() {
		base.Clear();
	}

	/// <summary>
	/// Releases nothing here; each derived buffer frees its own Graphics and surface in its
	/// override.
	/// </summary>
	public override void Dispose() {
	}

	public override void TranslateTransform(float left, float top) {
		this.Graphics.TranslateTransform(left, top);
	}

	public override void SetClip(Rectangle clip) {
		this.Graphics.SetClip(clip);
	}

	public override void SetClip(RectangleF clip) {
		this.Graphics.SetClip(clip);
	}

	public override void SetClip(Rectangle clip, CombineMode mode) {
		this.Graphics.SetClip(clip, mode);
	}

	public override void SetClip(RectangleF clip, CombineMode mode) {
		this.Graphics.SetClip(clip, mode);
	}

	public override void FillRectangle(BrushDescr col, Rectangle rect) {
		// The cache supplies the GDI+ brush for the descriptor, and it is not disposed here.
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillRectangle(brush, rect);
	}

	public override void FillRectangle(BrushDescr col, RectangleF rect) {
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillRectangle(brush, rect);
	}

	public override void DrawLine(PenDescr col, int x1, int y1, int x2, int y2) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawLine(pen, x1, y1, x2, y2);
	}
	public override void DrawLine(PenDescr col, float x1, float y1, float x2, float y2) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawLine(pen, x1, y1, x2, y2);
	}
	public override void DrawLines(PenDescr col, Point[] points) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawLines(pen, points);
	}

	public override void DrawRectangle(PenDescr col, Rectangle rect) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawRectangle(pen, rect);
	}

	public override void DrawEllipse(PenDescr col, Rectangle rect) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawEllipse(pen, rect);
	}

	public override void DrawEllipse(PenDescr col, RectangleF rect) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawEllipse(pen, rect);
	}

	public override void FillEllipse(BrushDescr col, Rectangle rect) {
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillEllipse(brush, rect);
	}

	public override void FillEllipse(BrushDescr col, RectangleF rect) {
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillEllipse(brush, rect);
	}

	public override void DrawString(string str, FontDescr fnt, BrushDescr col, int x, int y, StringFormat format) {
		var font = Altalia.Themes.FontCache.Global.Get(fnt);
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.DrawString(str, font, brush, x, y, format);
	}

	public override void DrawString(string str, FontDescr fnt, BrushDescr col, int x, int y) {
		var font = Altalia.Themes.FontCache.Global.Get(fnt);
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.DrawString(str, font, brush, x, y);
	}

	public override void DrawString(string str, FontDescr fnt, BrushDescr col, Rectangle clip, StringFormat format) {
		var font = Altalia.Themes.FontCache.Global.Get(fnt);
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.DrawString(str, font, brush, clip, format);
	}

	public override void FillPolygon(BrushDescr col, Point[] pts, FillMode mode) {
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillPolygon(brush, pts, mode);
	}

	public override void FillPolygon(BrushDescr col, PointF[] pts, FillMode mode) {
		var brush = Altalia.Themes.BrushCache.Global.Get(col);
		Graphics.FillPolygon(brush, pts, mode);
	}

	public override void DrawPolygon(PenDescr col, Point[] pts) {
		var pen = Altalia.Themes.PenCache.Global.Get(col);
		Graphics.DrawPolygon(pen, pts);
	}

	public override void DrawAndFillPolygon(BrushDescr colFill, PenDescr colBorder, Point[] pts, FillMode mode) {
		var brush = Altalia.Themes.BrushCache.Global.Get(colFill);
		// Fills first and outlines second, so the border is drawn on top of the filled area.
		Graphics.FillPolygon(brush, pts, mode);
		var pen = Altalia.Themes.PenCache.Global.Get(colBorder);
		Graphics.DrawPolygon(pen, pts);
	}

	public override void DrawImageUnscaledAndClipped(Image image, Rectangle rect) {
		Graphics.DrawImageUnscaledAndClipped(image, rect);
	}

	/// <summary>
	/// Each derived buffer returns a Graphics that draws into its own backing surface, creating
	/// that surface at the current Size on first use.
	/// </summary>
	public abstract Graphics Graphics { get; }

	public override void RotateTransform(float angle) {
		this.Graphics.RotateTransform(angle);
	}

	public override SmoothingMode SmoothingMode {
		get { return this.Graphics.SmoothingMode; }
		// The setting lives on the current Graphics, so it is lost when the buffer is cleared or
		// resized and a new Graphics is created.
		set { this.Graphics.SmoothingMode = value; }
	}
}
