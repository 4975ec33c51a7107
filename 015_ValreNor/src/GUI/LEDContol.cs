/*
 * Draws a round LED indicator whose fill depends on a boolean State and two configurable colours.
 * Every property setter calls Refresh, so a change repaints at once. The Paint handler sizes all
 * shapes from the client rectangle through TransformRect, so the LED scales with the control and
 * stays centred.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValreNor.GUI
{
    public class LEDContol : UserControl
    {
        /// <summary>
        /// The defaults give a red LED that starts dark; hosts such as the IP dialog override the
        /// colours and State after construction.
        /// </summary>
        public LEDContol()
        {
            InitializeComponent();

            ColorTrue = Color.Red;
            ColorFalse = Color.DarkRed;

            State = false;
        }

        public Color ColorTrue
        {
            get { return _ColorTrue; }
            set
            {
                _ColorTrue = value;
                Refresh();
            }
        }

        public Color ColorFalse
        {
            get { return _ColorFalse; }
            set
            {
                _ColorFalse = value;
                Refresh();
            }
        }

        public bool State
        {
            get { return _State; }
            set
            {
                _State = value;
                Refresh();
            }
        }

        /// <summary>
        /// Returns a square that is a fraction of the shorter side, centred in rectBase. For a
        /// 24x28 control and factor 0.9, 0.9*24 = 21.6 rounds to 22, X = (24-22)/2 = 1 and Y =
        /// (28-22)/2 = 3.
        /// </summary>
        private Rectangle TransformRect(Rectangle rectBase, double dSizeFactor)
        {
            int nSize = Convert.ToInt32(dSizeFactor * (System.Math.Min(rectBase.Width, rectBase.Height)));
            return new Rectangle()
            {
                Height = nSize,
                Width = nSize,
                X = rectBase.X + (rectBase.Width - nSize) / 2,
                Y = rectBase.Y + (rectBase.Height - nSize) / 2
            };
        }

        private void LEDContol_Paint(object sender, PaintEventArgs e)
        {
            // An empty clip region means nothing needs repainting.
            if (e.ClipRectangle.IsEmpty) return;

            Rectangle r = ClientRectangle;

            //Контур всего светодиода
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The outer ring is drawn white, then half of it is overdrawn dim gray starting at -50
            // degrees, which gives a bevelled rim.
            using (Pen p = new Pen(Color.White))
            {
                e.Graphics.DrawEllipse(p, (TransformRect(r, 0.9)));
                p.Color = Color.DimGray;
                e.Graphics.DrawArc(p, TransformRect(r, 0.9), -50, 180);

                //Сам светодиод
                Rectangle rE = TransformRect(r, 0.6);
                // The inner lens uses a 40-degree gradient from the state colour towards white
                // when on, or towards gray when off.
                using (LinearGradientBrush ledBrush = new LinearGradientBrush(rE,
                                                        State ? _ColorTrue : _ColorFalse,
                                                        State ? Color.White : Color.Gray,
                                                        40, true))
                {
                    // The blend peaks at 30 % across the lens at 90 % of the end colour and falls
                    // back on either side, giving a highlight spot.
                    ledBrush.SetBlendTriangularShape(0.3f, 0.9f);
                    e.Graphics.FillEllipse(ledBrush, rE);
                };

                p.Color = Color.Black;
                e.Graphics.DrawEllipse(p, rE);
            };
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
            this.SuspendLayout();
            //
            // LEDContol
            //
            this.DoubleBuffered = true;
            this.Name = "LEDContol";
            this.Size = new System.Drawing.Size(24, 28);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.LEDContol_Paint);
            this.ResumeLayout(false);
        }

        private IContainer components;

        private Color _ColorTrue, _ColorFalse;
        private bool _State;
    }
}
