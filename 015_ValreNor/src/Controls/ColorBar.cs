/*
 * Paints a vertical or horizontal color scale and maps values to colors along it. The range
 * ValueBegin to ValueEnd is normalized to 0..1 and split into ColorCount-1 equal segments, each
 * blending two adjacent entries of the color array; OnPaint draws those segments as gradients,
 * then ticks labeled with values spaced evenly across the range. Every appearance setter stores
 * its value and invalidates the control so the next paint uses it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;

using ValreNor;
using ValreNor.Drawing;

namespace ValreNor.Controls
	{
	public class ColorBar : System.Windows.Forms.UserControl
		{		
        public ColorBar()
			{
			InitializeComponent();			

			this.ColorBegin = Color.Blue;
			this.ColorEnd = Color.Red;
			}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
			Rectangle rect = this.GradientRect;

            for (int i = 0; i < this.ColorCount - 1; i++)
                {
                if (_Orientation == System.Windows.Forms.Orientation.Vertical)
                    {
                    Rectangle rectL = rect;
                    // Segment edges are rounded separately: height 100 with 3 colors gives sh 50,
                    // so segment 0 starts at Bottom-51 with height 51, and adjacent segments share
                    // one row.
                    double sh = (double)rect.Height / (this.ColorCount - 1.0);

                    int bottom = (int)(sh * (i + 1) + 0.49);                    
                    int top = (int)(sh * (i) + 0.49);

                    rectL.Y = rect.Bottom - bottom - 1;
                    rectL.Height = bottom - top + 1;

                    // Colors run upward: entry i is drawn at the bottom of its segment and entry
                    // i+1 at the top.
                    this.DrawLinearGradient(e.Graphics, rectL, _colors[i + 1], _colors[i], LinearGradientMode.Vertical);
                    }
                else
                    {
                    Rectangle rectL = rect;
                    // Integer division: width 101 with 3 colors gives 50-pixel segments, leaving
                    // the last pixel column unpainted.
                    int shL = rect.Width / (this.ColorCount - 1);

                    rectL.X = rect.Left + shL * i;
                    rectL.Width = shL;
                    this.DrawLinearGradient(e.Graphics, rectL, _colors[i], _colors[i + 1], LinearGradientMode.Horizontal);
                    }
                }

			// Painting ticks
			this.DrawTicks(e.Graphics, rect, this.ForeColor);
			base.OnPaint( e );
			}

		#region Geometry properties and manipulation
		System.Windows.Forms.Orientation _Orientation = System.Windows.Forms.Orientation.Vertical;
		public System.Windows.Forms.Orientation Orientation
			{
			get {return _Orientation;}
			set
				{
				_Orientation = value;
				base.Invalidate();
				}
			}

		Color[] _colors = new Color[2];
        /// <summary>
        /// Returns the live array, so writing its entries changes the bar without triggering
        /// Invalidate.
        /// </summary>
        public Color[] Colors { get { return _colors; } }
		public Color ColorBegin
			{
			get {return _colors[0];}
			set
				{
				_colors[0] = value;
				base.Invalidate();
				}
			}

		public Color ColorEnd
			{
			// The end color is always the last array entry, so it moves when ColorCount changes.
			get {return _colors[_colors.Length - 1];}
			set
				{
				_colors[_colors.Length - 1] = value;
				base.Invalidate();
				}
			}

		public int ColorCount
			{
			get
				{
				return _colors.Length;
				}
			set
				{
                // Array.Resize keeps the first entries and fills new ones with default Color, so
                // set ColorEnd and middle entries after changing the count.
                int n = ValreNor.MathLib.Bound(value, 2, 10);
				Array.Resize(ref _colors, n);
				base.Invalidate();
				}
			}

		Color _ColorNan = Color.Black;
		public Color ColorNan
			{
			get {return _ColorNan;}
			set
				{
				_ColorNan = value;
				Invalidate();
				}
			}

		Color _ColorNInf = Color.Black;
		public Color ColorNInf
			{
			get {return _ColorNInf;}
			set
				{
				_ColorNInf = value;
				Invalidate();
				}
			}

		Color _ColorPInf = Color.White;
		public Color ColorPInf
			{
			get {return _ColorPInf;}
			set
				{
				_ColorPInf = value;
				Invalidate();
				}
			}

		/// <summary>
		/// Example: ColorCount 3, range 0 to 10, value 7.5 gives nValue 0.75, shValue 0.5, iColor 1
		/// and nColor 0.5, so entries 1 and 2 are blended half way. An empty range makes nValue NaN
		/// and returns ColorNan.
		/// </summary>
		public Color ColorByValue(double value)
			{
			double nValue = ValueToNormValue(value);

			if (double.IsNaN(nValue))
				return this.ColorNan;

			if (nValue < 0.0)
				return this.ColorNInf;
			else if (nValue > 1.0)
				return this.ColorPInf;

			// Calculating colors using 2-segments basis
			double shValue = (1.0 / (this.ColorCount - 1));
            // Bound keeps nValue 1.0 in the last segment: 1.0 / 0.5 gives 2, bounded to 1, and
            // nColor becomes 1.
            int iColor = ValreNor.MathLib.Bound((int)(nValue / shValue), 0, this.ColorCount - 2);

			double nColor = (nValue - shValue * iColor) / shValue;

            return ValreNor.Drawing.DrawLib.LinearBlend(_colors[iColor], _colors[iColor + 1], nColor);
			}

		double _valueBeg = 0.0;
		public double ValueBegin
			{
			get {return _valueBeg;}
			set 
				{
				_valueBeg = value;
				this.Invalidate();
				}
			}

		double _valueEnd = 1.0;
		public double ValueEnd
			{
			get {return _valueEnd;}
			set 
				{
				_valueEnd = value;
				this.Invalidate();
				}
			}

		double ValueToNormValue(double value)
			{
			if (double.IsNaN(value))
				return value;

			double shV = (this.ValueEnd - this.ValueBegin);

			// A zero or negative span returns NaN, which ColorByValue shows as ColorNan and
			// DrawTicks uses to skip labels.
			return shV <= 0 ? double.NaN : (value - this.ValueBegin) / shV;
			}

		double NormValueToValue(double value)
			{
			double shV = (this.ValueEnd - this.ValueBegin);
			return shV <= 0 ? double.NaN : this.ValueBegin + value * shV;
			}
		#endregion

		#region This control Appearance and Behavior
		protected override void OnPaddingChanged(System.EventArgs e)
			{
			this.Invalidate();
			base.OnPaddingChanged (e);
			}

		int _gradientSize = 10;
		public int GradientSize
			{
			get {return _gradientSize;}
			set
				{
                // The upper limit is half the display rectangle across the bar, taken from the
                // orientation at the time of setting.
                int szM = (this.Orientation == System.Windows.Forms.Orientation.Vertical) ? this.DisplayRectangle.Width / 2 : this.DisplayRectangle.Height / 2;                
                _gradientSize = ValreNor.MathLib.Bound(value, 5, szM);
				this.Invalidate();
				}
			}

		Rectangle GradientRect
			{
			get 
				{
				Rectangle rect = base.DisplayRectangle;
				if (_Orientation == System.Windows.Forms.Orientation.Vertical)
					{
					rect.Width = this.GradientSize;
					// Insets the gradient along the bar by half the tick width at each end so
					// thick end ticks stay inside; tick width 4 shifts it by 2 and shortens it by
					// 4.
					rect.Y += (int)(_tickWidth * 0.5 + 0.49);
					rect.Height -=_tickWidth;
					}
				else
					{
					rect.Height = this.GradientSize;
					rect.X += (int)(_tickWidth * 0.5 + 0.49);
					rect.Width -=_tickWidth;
					}

				return rect;
				}			
			}
		#endregion
		
		#region Drawing primitives
		void DrawLinearGradient(Graphics g, Rectangle rect, Color begColor, Color endColor, LinearGradientMode mode)
			{
			using(LinearGradientBrush brush = new LinearGradientBrush(rect, begColor, endColor, mode))
				g.FillRectangle(brush, rect);
			}
		#endregion

		int _tickCount = 3;
		public int TickCount
			{
			get {return _tickCount;}
			set
				{
                _tickCount = ValreNor.MathLib.Bound(value, 3, 11);
				Invalidate();
				}
			}

		int _tickWidth = 4;
		public int TickWidth
			{
			get {return _tickWidth;}
			set
				{
				_tickWidth = value;
				Invalidate();
				}
			}


		int _tickHeight = 10;
		public int TickHeight
			{
			get {return _tickHeight;}
			set
				{
				_tickHeight = value;
				Invalidate();
				}
			}

		void DrawTick(Graphics g, System.Drawing.Point pt, Pen pen)
			{
			System.Drawing.Point ptE;
			// Ticks stick out TickHeight pixels to the right of a vertical bar or below a
			// horizontal one.
			if (this.Orientation == System.Windows.Forms.Orientation.Vertical)
				ptE = new System.Drawing.Point(pt.X + _tickHeight, pt.Y);
			else
				ptE = new System.Drawing.Point(pt.X, pt.Y + _tickHeight);

			g.DrawLine(pen, pt, ptE);
			}

		string _labelFormat = "G5";
		public string LabelFormat
			{
			get {return _labelFormat;}
			set
				{
				_labelFormat = value;
				Invalidate();
				}
			}

		enum EnumPos{Beg, Center, End}
		void DrawLabel(Graphics g, System.Drawing.Point pt, System.Drawing.Brush brush, string label, EnumPos ps)
			{
			if(string.IsNullOrEmpty(label))
				return;
			SizeF szText = g.MeasureString(label, this.Font);

			PointF ptT;
			// In vertical mode labels sit right of the tick; the first (bottom) label is raised by
			// its height less 2 pixels, middle ones by half that, and the last one hangs below its
			// tick.
			if (this.Orientation == System.Windows.Forms.Orientation.Vertical)
				{
				ptT = new PointF(pt.X + TickHeight + 2, pt.Y);				
				float shYT = (szText.Height - 2) * 0.5f;

				if (ps == EnumPos.Center)
					ptT.Y -= shYT;
				else if (ps == EnumPos.Beg)
					ptT.Y -= 2 * shYT;
				}
			else
				{
				// In horizontal mode labels sit below the tick; the last one is shifted left by
				// its width less 2 pixels and middle ones by half that.
				ptT = new PointF(pt.X, pt.Y + TickHeight + 2);
				float shXT = (szText.Width - 2) * 0.5f;

				if (ps == EnumPos.Center)
					ptT.X -= shXT;
				else if (ps == EnumPos.End)
					ptT.X -= 2 * shXT;
				}

			g.DrawString(label, this.Font, brush, ptT );
			}

		void DrawTicks(Graphics g, Rectangle gradRect, Color color)
			{
			System.Drawing.Point ptO;
			PointF szStep;
			if (this.Orientation == System.Windows.Forms.Orientation.Vertical)
				{
				ptO = gradRect.GetCorner(EnumCorner.RightBottom);
				// Vertical ticks start one row above the bottom corner and step upward with a
				// negative Y step.
				--ptO.Y;
				szStep = new PointF(0.0f, (float)(-gradRect.Height) / (float)(TickCount - 1));
				}
			else
				{
				ptO = gradRect.GetCorner(EnumCorner.LeftBottom);
				szStep = new PointF((float)(gradRect.Width - 1) /  (float)(TickCount - 1), 0.0f);
				}

			using(Pen pen = new Pen(color, TickWidth))
			using(System.Drawing.Brush brush = new SolidBrush(this.ForeColor))
				{
				for (int i = 0; i < TickCount; i++)
					{
					System.Drawing.Point ptDraw = new System.Drawing.Point(ptO.X + (int)(szStep.X * i + 0.49f), ptO.Y + (int)(szStep.Y * i + 0.49f));
					DrawTick(g, ptDraw, pen);
					
					EnumPos ps = EnumPos.Center;
					if (i == 0)
						ps = EnumPos.Beg;
					else if (i == TickCount - 1)
						ps = EnumPos.End;

					// Labels the ticks with evenly spaced values: range 0 to 10 with 3 ticks gives
					// 0, 5 and 10, formatted with LabelFormat.
					double val = this.NormValueToValue((float)i / (float)(TickCount - 1));
					if (!double.IsNaN(val))
						this.DrawLabel(g, ptDraw, brush, val.ToString(this.LabelFormat), ps);
					}
				}
			}
		#region Stuff I want to forget
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if(components != null)
					components.Dispose();
				}			
			base.Dispose( disposing );
			}

		#region Designer generated code
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // ColorBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "ColorBar";
            this.Size = new System.Drawing.Size(138, 490);
            this.ResumeLayout(false);
		}
		#endregion
		#endregion
		}
	}
