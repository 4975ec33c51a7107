/*
 * Draws a horizontal strip on which the user drags an interval over a logarithmic scale of values
 * from _Min to _Max, with a line marking value zero and a border on top. Values map to pixel
 * columns through ConvertToPt and ConvertFromPt. InitMinMaxPt sets their usable range from the
 * control width, with a 10-pixel margin on each side once the width exceeds 20. Mouse handling
 * picks a drag mode on button down, moves the interval or one edge on each move, repaints, clips
 * the cursor and raises OnChanged. It releases everything on button up.
 */
using ValreNor.Drawing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MeterFramework.Gui.Helpers
{
    public class WindowSetter : UserControl
    {
        private const int MouseSensitivity = 1;

        private IContainer components;

        private Color _BorderColor = SystemColors.ActiveBorder;
        private int _BorderSize = 3;
        private Color _OriginColor = Color.Black;
        private Color _IntervalColor = Color.White;

        /// <summary>
        /// Pixel columns of the scale ends; InitMinMaxPt resets them from Width in the constructor
        /// and on every resize.
        /// </summary>
        private int _MinPt = 10;
        private int _MaxPt = 200;

        /// <summary>
        /// Pixel columns of the interval edges, kept with begin before end and both within the
        /// scale ends while the width allows.
        /// </summary>
        private int _IntervalBeginPt = 10;
        private int _IntervalEndPt = 70;

        /// <summary>
        /// Value range of the scale; SetSize replaces it.
        /// </summary>
        private double _Min = -4000000;
        private double _Max = 1060000000;

        public WindowSetter()
        {
            InitializeComponent();

            InitMinMaxPt();
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (BorderColor == value) return;

                _BorderColor = value;
                Invalidate();
            }
        }

        public int BorderSize
        {
            get { return _BorderSize; }
            set
            {
                if (BorderSize == value) return;

                _BorderSize = value;
                Invalidate();
            }
        }

        public Color OriginColor
        {
            get { return _OriginColor; }
            set
            {
                if (OriginColor == value) return;
                _OriginColor = value;
                Invalidate();
            }
        }

        public Color IntervalColor
        {
            get { return _IntervalColor; }
            set
            {
                if (IntervalColor == value) return;
                _IntervalColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Drawn in layers: the interval band first, the zero line over it, and the border last on
        /// top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            PaintInterval(e);
            PaintOrigin(e);
            PaintBorder(e);
        }

        private void PaintInterval(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(IntervalColor))
                e.Graphics.FillRectangle(brush, _IntervalBeginPt, 0, _IntervalEndPt - _IntervalBeginPt, Height);
        }

        private void PaintOrigin(PaintEventArgs e)
        {
            using (var pen = new Pen(OriginColor, 1))
                e.Graphics.DrawLine(pen, _OriginPt, 0, _OriginPt, Height);
        }

        private void PaintBorder(PaintEventArgs e)
        {
            using (var pen = new Pen(BorderColor, BorderSize))
            {
                var points = DrawLib.GetBorderPoints(ClientRectangle, BorderSize);
                e.Graphics.DrawPolygon(pen, points);
            }
        }

        /// <summary>
        /// Column of value zero. With the default range and a width of 411, the scale spans columns
        /// 10 to 401, and ValPerPt is ln(1064000000)/391, about 0.0532. Then ln(4000000)/0.0532 is
        /// about 286, so the line sits at column 295.
        /// </summary>
        private int _OriginPt
        {
            get { return ConvertToPt(0); }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            InitMinMaxPt();
        }

        private bool OverInterval(int xPt)
        {
            return (xPt >= _IntervalBeginPt) && (xPt <= _IntervalEndPt);
        }

        /// <summary>
        /// Covers the column just left of the begin edge and the edge itself. At the edge
        /// OverInterval also holds and is tested first, so only the column before it shows the
        /// split cursor and starts an edge-only drag.
        /// </summary>
        private bool OverBeginInterval(int xPt)
        {
            return (xPt > _IntervalBeginPt - 2) && (xPt <= _IntervalBeginPt);
        }

        private bool OverEndInterval(int xPt)
        {
            return (xPt >= _IntervalEndPt) && (xPt < _IntervalEndPt + 2);
        }

        private void UpdateMouseCursor(int xPos)
        {
            if (OverInterval(xPos))
                Cursor = Cursors.SizeWE;
            else if (OverBeginInterval(xPos) || OverEndInterval(xPos))
                Cursor = Cursors.VSplit;
            else
                Cursor = Cursors.Arrow;
        }

        //dragging

        private bool _MoveInterval;
        private bool _MoveBegin;
        private bool _MoveEnd;

        private int _LastX;

        /// <summary>
        /// Records every matching mode; OnMouseMove tests the interval mode first, so it takes
        /// precedence where the regions overlap.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _MoveInterval = OverInterval(e.X);
                _MoveBegin = OverBeginInterval(e.X);
                _MoveEnd = OverEndInterval(e.X);

                _LastX = e.X;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Spans the full height from two columns left of the begin edge to two columns right of
        /// the end edge: for edges 10 and 70 that is X 8, width 65.
        /// </summary>
        private Rectangle GetMouseRect()
        {
            var r = ClientRectangle;

            r.X = _IntervalBeginPt - 2;
            r.Width = _IntervalEndPt - _IntervalBeginPt + 4 + 1;

            return r;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _MoveInterval = false;
            _MoveBegin = false;
            _MoveEnd = false;
            Cursor.Clip = Rectangle.Empty;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// With no button held, only the cursor shape is updated. While dragging, a move accepted
        /// by the Shift methods repaints, raises OnChanged and confines the cursor around the
        /// interval. _LastX is updated even for rejected moves, so ShiftInterval measures the next
        /// step from the latest pointer column.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
                UpdateMouseCursor(e.X);
            else if (e.Button == MouseButtons.Left)
            {
                var changed = false;
                if (_MoveInterval)
                    changed = ShiftInterval(e.X);
                else if (_MoveBegin)
                    changed = ShiftBegin(e.X);
                else if (_MoveEnd)
                    changed = ShiftEnd(e.X);

                if (changed)
                {
                    Invalidate();
                    RunOnChanged();

                    var r = GetMouseRect();
                    Cursor.Clip = RectangleToScreen(r);
                }

                _LastX = e.X;
            }

            base.OnMouseMove(e);
        }

        private bool ShiftBegin(int newX)
        {
            var result = (newX >= _MinPt) && (newX < _IntervalEndPt);
            if (result) _IntervalBeginPt = newX;
            return result;
        }

        private bool ShiftEnd(int newX)
        {
            var result = (newX <= _MaxPt) && (newX > _IntervalBeginPt);
            if (result) _IntervalEndPt = newX;
            return result;
        }

        /// <summary>
        /// Moves both edges by the pointer step since the last move. The move is dropped, not
        /// clamped, when the pointer is outside the scale or either edge would leave it: with a
        /// scale of 10 to 401 and edges 10 and 70, a step of -1 is rejected.
        /// </summary>
        private bool ShiftInterval(int newX)
        {
            var dx = newX - _LastX;
            if ((newX < _MinPt) || (newX > _MaxPt) || (dx == 0)) return false;

            var newBeginPt = _IntervalBeginPt + dx;
            var newEndPt = _IntervalEndPt + dx;

            var result = (newBeginPt >= _MinPt) && (newEndPt <= _MaxPt);
            if (result)
            {
                _IntervalBeginPt = newBeginPt;
                _IntervalEndPt = newEndPt;
            }

            return result;
        }

        /// <summary>
        /// Logarithmic mapping: value _Min + 1 lands on _MinPt and _Max lands on _MaxPt. Values at
        /// or below _Min have no real logarithm, so they have no column.
        /// </summary>
        private int ConvertToPt(double value)
        {
            return (int)(_MinPt + Math.Log(value - _Min) / ValPerPt);
        }

        /// <summary>
        /// Inverse of ConvertToPt: _MinPt gives _Min + 1 and _MaxPt gives _Max.
        /// </summary>
        private double ConvertFromPt(int pt)
        {
            return _Min + Math.Exp((pt - _MinPt) * ValPerPt);
        }

        /// <summary>
        /// Natural-log units per pixel column; positive only while _Max - _Min exceeds 1 and _MaxPt
        /// exceeds _MinPt.
        /// </summary>
        private double ValPerPt
        {
            get { return Math.Log(_Max - _Min) / (_MaxPt - _MinPt); }
        }

        public delegate void DelegateOnChanged();

        public event DelegateOnChanged OnChanged;

        private void RunOnChanged()
        {
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Changes only the value range. The interval keeps its pixel columns, so IntervalBegin and
        /// IntervalEnd then report new values.
        /// </summary>
        public void SetSize(double min, double max)
        {
            _Min = min;
            _Max = max;
        }

        /// <summary>
        /// A width of 411 gives a scale of 10 to 401, while a width of 20 or less gets no margin,
        /// so 15 gives 0 to 15.
        /// </summary>
        private void InitMinMaxPt()
        {
            _MinPt = 0;
            _MaxPt = Width;

            if (Width > 20)
            {
                _MinPt += 10;
                _MaxPt -= 10;
            }

            // The interval is pulled back inside [_MinPt, _MaxPt], at least 1 px wide where there is room.
            _IntervalBeginPt = Math.Max(_MinPt, Math.Min(_IntervalBeginPt, _MaxPt - 1));
            // Begin is fixed first so the end can be placed after it: with edges 10 and 70 and a
            // width of 50, the scale is 10 to 40, begin stays 10 and end is cut to 40.
            _IntervalEndPt = Math.Min(_MaxPt, Math.Max(_IntervalEndPt, _IntervalBeginPt + 1));
        }

        /// <summary>
        /// Value at the begin edge, computed from its pixel column through ConvertFromPt on each
        /// read.
        /// </summary>
        public double IntervalBegin
        {
            get { return ConvertFromPt(_IntervalBeginPt); }
            set { }
        }

        public double IntervalEnd
        {
            get { return ConvertFromPt(_IntervalEndPt); }
            set { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // WindowSetter
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            DoubleBuffered = true;
            Name = "WindowSetter";
            Size = new System.Drawing.Size(411, 71);
            ResumeLayout(false);
        }
    }
}
