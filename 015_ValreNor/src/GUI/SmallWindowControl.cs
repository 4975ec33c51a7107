/*
 * Implements a captioned panel that can be embedded in a form, torn off into a FloatWindow by
 * dragging its caption, widened by its right edge, renamed by double-clicking the caption, and
 * shown as active or inactive. A caption mouse-down arms the drag with a threshold box. Moving
 * outside that box reparents the control into a new FloatWindow and starts a Move drag-drop that
 * carries the control itself. While the drag runs, QueryContinueDrag keeps the window under the
 * cursor. The floating window outlives DoDragDrop and is removed only by EndDrag or Dispose. Drop
 * targets get the control back through ConvertFromDataObject. User renames and user activation are
 * reported through the two events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ValreNor.GUI
{
    public class SmallWindowControl : UserControl
    {
        /// <summary>
        /// Top docks a 16-pixel caption bar with its text. Left makes a 16-pixel-wide vertical
        /// strip with the text box hidden.
        /// </summary>
        public enum EnumCaptionLocation
        {
            Top,
            Left,
        }

        #region Инициализация и закрытие

        /// <summary>
        /// UpdateActive is called directly because the Active setter skips unchanged values, and
        /// _Active already starts false. Without this call the inactive caption colours would never
        /// be applied.
        /// </summary>
        public SmallWindowControl()
        {
            InitializeComponent();
            _IconBox.Visible = CaptionIcon != null;
            UpdateActive(_Active);
        }

        /// <summary>
        /// Non-null only while the control's direct parent is a FloatWindow, which happens between
        /// BeginDrag and EndDrag.
        /// </summary>
        public FloatWindow FloatWindow
        {
            get { return Parent as FloatWindow; }
        }

        public bool InWindow
        {
            get
            {
                return this.FloatWindow != null;
            }
        }

        /// <summary>
        /// The window's MinimumSize and MaximumSize share the outer height, so the user can only
        /// change the width, up to 32000. The minimum width is the control's MinimumSize width plus
        /// the frame width (Size minus ClientSize). For example, 100 plus a 16-pixel frame gives
        /// 116.
        /// </summary>
        protected FloatWindow CreateFloatWindow(Form owner)
        {
            FloatWindow window = new FloatWindow(owner);
            // The window gets a sizing border only when the control allows resizing; otherwise it
            // gets a fixed one.
            window.FormBorderStyle = AllowResize ? FormBorderStyle.SizableToolWindow : FormBorderStyle.FixedToolWindow;
            window.ClientSize = this.Size;
            window.Location = CalcFloatWindowLocationByMouseLocation(MousePosition);
            window.Show();
            // ClientSize is applied again after Show so the frame-size differences measured on the
            // next line come from the shown window.
            window.ClientSize = this.Size;
            window.MinimumSize = new Size(this.MinimumSize.Width + window.Size.Width - window.ClientSize.Width, window.Size.Height);
            window.MaximumSize = new Size(32000, window.Size.Height);
            return window;
        }

        /// <summary>
        /// The control is detached before the window is disposed. Disposing a form disposes its
        /// child controls, so without this the control would be destroyed with the window.
        /// </summary>
        protected void DisposeFloatWindow()
        {
            if (this.FloatWindow == null)
                return;
            FloatWindow tmpWindow = this.FloatWindow;
            Parent = null;
            tmpWindow.Dispose();
        }

        /// <summary>
        /// EndDrag is called so a floating host window is detached and destroyed along with the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EndDrag();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._PanelCaption = new System.Windows.Forms.Panel();
            this._TextBoxCaption = new ValreNor.GUI.ExtTextBox();
            this._IconBox = new System.Windows.Forms.PictureBox();
            this._MainPanel = new System.Windows.Forms.Panel();
            this._PanelCaption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._IconBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _PanelCaption
            // 
            this._PanelCaption.AllowDrop = true;
            this._PanelCaption.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._PanelCaption.CausesValidation = false;
            this._PanelCaption.Controls.Add(this._TextBoxCaption);
            this._PanelCaption.Controls.Add(this._IconBox);
            this._PanelCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this._PanelCaption.Location = new System.Drawing.Point(0, 0);
            this._PanelCaption.Margin = new System.Windows.Forms.Padding(0);
            this._PanelCaption.Name = "_PanelCaption";
            this._PanelCaption.Size = new System.Drawing.Size(424, 16);
            this._PanelCaption.TabIndex = 3;
            this._PanelCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseMove);
            this._PanelCaption.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._PanelCaption_MouseDoubleClick);
            this._PanelCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseDown);
            this._PanelCaption.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseUp);
            // 
            // _TextBoxCaption
            // 
            this._TextBoxCaption.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._TextBoxCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TextBoxCaption.Enabled = false;
            this._TextBoxCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._TextBoxCaption.Location = new System.Drawing.Point(21, 0);
            this._TextBoxCaption.Name = "_TextBoxCaption";
            this._TextBoxCaption.SelectionLength = 0;
            this._TextBoxCaption.SelectionStart = 0;
            this._TextBoxCaption.Size = new System.Drawing.Size(403, 16);
            this._TextBoxCaption.TabIndex = 2;
            this._TextBoxCaption.VerticalAlign = ValreNor.GUI.EnumVerticalAlignment.Middle;
            this._TextBoxCaption.Leave += new System.EventHandler(this._TextBoxCaption_Leave);
            this._TextBoxCaption.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._TextBoxCaption_KeyPress);
            // 
            // _IconBox
            // 
            this._IconBox.Dock = System.Windows.Forms.DockStyle.Left;
            this._IconBox.Location = new System.Drawing.Point(0, 0);
            this._IconBox.Name = "_IconBox";
            this._IconBox.Padding = new System.Windows.Forms.Padding(1, 0, 3, 0);
            this._IconBox.Size = new System.Drawing.Size(21, 16);
            this._IconBox.TabIndex = 1;
            this._IconBox.TabStop = false;
            this._IconBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseMove);
            this._IconBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseDown);
            this._IconBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PanelCaption_MouseUp);
            // 
            // _MainPanel
            // 
            this._MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._MainPanel.Location = new System.Drawing.Point(0, 16);
            this._MainPanel.Margin = new System.Windows.Forms.Padding(0);
            this._MainPanel.Name = "_MainPanel";
            this._MainPanel.Size = new System.Drawing.Size(424, 36);
            this._MainPanel.TabIndex = 4;
            this._MainPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseMove);
            // 
            // SmallWindowControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CausesValidation = false;
            this.Controls.Add(this._MainPanel);
            this.Controls.Add(this._PanelCaption);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SmallWindowControl";
            this.Size = new System.Drawing.Size(424, 52);
            this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.SmallWindowCtrl_QueryContinueDrag);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SmallWindowControl_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SmallWindowControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SmallWindowControl_MouseUp);
            this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.SmallWindowCtrl_GiveFeedback);
            this._PanelCaption.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._IconBox)).EndInit();
            this.ResumeLayout(false);
        }

        private IContainer components;
        private Panel _PanelCaption;
        protected Panel _MainPanel;
        private PictureBox _IconBox;
        private ExtTextBox _TextBoxCaption;

        #endregion

        #region Resizing

        /// <summary>
        /// This is the width in pixels of the grab zone centred on the right edge. For Width 424,
        /// RightBorder starts at 424 - 4 = 420 and spans 9 pixels, so pixels 420 to 423 of the
        /// control react.
        /// </summary>
        private Int32 _ResizeDelta = 9;

        public Boolean AllowResize
        {
            get
            {
                return _AllowResize;
            }
            set
            {
                _AllowResize = value;
            }
        }
        /// <summary>
        /// Edge resizing works only while embedded; a floating window is resized through its own
        /// border instead.
        /// </summary>
        protected Boolean CanResize()
        {
            return AllowResize && !InWindow;
        }

        /// <summary>
        /// Capturing the mouse on the control makes later moves arrive at
        /// SmallWindowControl_MouseMove in control coordinates, even over the content panel. That
        /// handler releases the capture again once the pointer is away from the edge.
        /// </summary>
        private void MainPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (CanResize())
                Capture = true;
        }

        /// <summary>
        /// The same 9-pixel zone is centred on x = 0, spanning -4 to 4.
        /// </summary>
        Rectangle LeftBorder
        {
            get
            {
                return new Rectangle(-(_ResizeDelta - 1) / 2, 0, _ResizeDelta, this.Height);
            }
        }
        Rectangle RightBorder
        {
            get
            {
                return new Rectangle(this.Width - (_ResizeDelta - 1) / 2, 0, _ResizeDelta, this.Height);
            }
        }

        /// <summary>
        /// While a resize is active, the width follows the pointer only while its X exceeds the
        /// larger of 10 and MinimumSize.Width. With MinimumSize 0, a pointer at X = 8 leaves the
        /// width unchanged. Any move that ends outside the right-edge zone cancels the resize,
        /// restores the cursor and releases the capture.
        /// </summary>
        private void SmallWindowControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!CanResize())
                return;

            Capture = true;
            if (_RightResizing)
            {
                if (e.X > Math.Max(10, MinimumSize.Width))
                    Width = e.X;
            }

            if (RightBorder.Contains(e.Location))
                Cursor = Cursors.SizeWE;
            else
            {
                _RightResizing = false;
                Cursor = Cursors.Default;
                Capture = false;
            }
        }

        Boolean _RightResizing;
        Boolean _AllowResize;

        /// <summary>
        /// A resize starts only when the press lands inside the right-edge zone.
        /// </summary>
        private void SmallWindowControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (CanResize() && RightBorder.Contains(e.Location))
                _RightResizing = true;
        }

        private void SmallWindowControl_MouseUp(object sender, MouseEventArgs e)
        {
            _RightResizing = false;
        }


        #endregion

        #region Drag

        /// <summary>
        /// This is the key under which BeginDrag stores the control in the drag data;
        /// ConvertFromDataObject reads the same key.
        /// </summary>
        private const String DataObjectFormat = "SmallWindowControl";

        private Rectangle _DragBoxFromMouseDown = Rectangle.Empty;
        private Point _DragStartPoint = Point.Empty;

        public Boolean AllowDrag
        {
            get
            {
                return _AllowDrag;
            }
            set
            {
                _AllowDrag = value;
            }
        }

        /// <summary>
        /// Centres the system drag-threshold box on the press point and keeps the point for placing
        /// the floating window. With DragSize 4x4 and a press at (50, 8), the box is (48, 6, 4, 4).
        /// </summary>
        private void PrepareDrag(Point mousePos)
        {
            Size dragSize = SystemInformation.DragSize;
            _DragBoxFromMouseDown = new Rectangle(new Point(mousePos.X - (dragSize.Width / 2),
                                                            mousePos.Y - (dragSize.Height / 2)), dragSize);
            _DragStartPoint = mousePos;
        }

        /// <summary>
        /// An empty box makes BeginDrag do nothing until the next caption mouse-down.
        /// </summary>
        private void ResetDrag()
        {
            _DragBoxFromMouseDown = Rectangle.Empty;
            _DragStartPoint = Point.Empty;
        }

        /// <summary>
        /// Places the window 1 pixel right of and 5 pixels below the cursor, shifted left by the X
        /// at which the caption was grabbed, so the grabbed spot stays under the pointer. Cursor
        /// (500, 300) with a grab at X = 40 gives (461, 305).
        /// </summary>
        private Point CalcFloatWindowLocationByMouseLocation(Point mousePos)
        {
            Point result = mousePos;
            result.X += 1;
            result.Y += 5;
            if (!_DragStartPoint.IsEmpty)
            {
                result.X -= _DragStartPoint.X;
            }
            return result;
        }

        /// <summary>
        /// Starts only after the pointer has left the threshold box. A second drag while already
        /// floating reuses the existing window. Docking Top makes the control span the window's
        /// client width.
        /// </summary>
        private void BeginDrag(Point mousePos)
        {
            if ((_DragBoxFromMouseDown != Rectangle.Empty) &&
                 !_DragBoxFromMouseDown.Contains(mousePos))
            {
                if (this.FloatWindow == null)
                {
                    this.Parent = CreateFloatWindow(this.FindForm());
                    Dock = DockStyle.Top;
                }

                DataObject dataObject = new DataObject(DataObjectFormat, this);

                // DoDragDrop blocks until the drop or cancel. The floating window stays
                // afterwards; only EndDrag or Dispose removes it.
                DoDragDrop(dataObject, DragDropEffects.Move);
            }
        }

        public void EndDrag()
        {
            ResetDrag();
            DisposeFloatWindow();
        }

        /// <summary>
        /// The drag loop calls this repeatedly. Each Continue step moves the floating window to the
        /// cursor, and the arrow cursor is forced because GiveFeedback turns off the default drag
        /// cursors.
        /// </summary>
        private void SmallWindowCtrl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (FloatWindow == null)
                return;
            if (e.Action == DragAction.Continue)
            {
                this.FloatWindow.Location = CalcFloatWindowLocationByMouseLocation(MousePosition);
            }
            Cursor.Current = Cursors.Arrow;
        }

        private void SmallWindowCtrl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
        }

        /// <summary>
        /// Returns null when the data has no entry under this key or the entry is not a
        /// SmallWindowControl.
        /// </summary>
        public static SmallWindowControl ConvertFromDataObject(IDataObject dataObject)
        {
            return dataObject.GetData(DataObjectFormat) as SmallWindowControl;
        }

        #endregion

        #region Caption

        /// <summary>
        /// This is the caption thickness: the strip width in Left layout and the bar height in Top
        /// layout.
        /// </summary>
        private const Int32 CaptionSize = 16;
        Boolean _AllowDrag;
        /// <summary>
        /// Holds the caption as it was when editing began. Escape restores it, and it is used to
        /// tell whether the text really changed.
        /// </summary>
        String _UndoText;

        public String Caption
        {
            get
            {
                return _TextBoxCaption.Text;
            }
            set
            {
                _TextBoxCaption.Text = value;
            }
        }

        /// <summary>
        /// Hiding the icon box when there is no image lets the docked-fill caption text take its
        /// space.
        /// </summary>
        public Image CaptionIcon
        {
            get
            {
                return _IconBox.Image;
            }
            set
            {
                _IconBox.Image = value;
                _IconBox.Visible = _IconBox.Image != null;
            }
        }

        public Boolean CaptionVisible
        {
            get
            {
                return _PanelCaption.Visible;
            }
            set
            {
                _PanelCaption.Visible = value;
            }
        }

        /// <summary>
        /// The icon box shares these three caption handlers, so e.Location is relative to whichever
        /// of the two was pressed.
        /// </summary>
        private void PanelCaption_MouseDown(object sender, MouseEventArgs e)
        {
            ActivateByUser();
            PrepareDrag(e.Location);
        }

        private void PanelCaption_MouseUp(object sender, MouseEventArgs e)
        {
            ResetDrag();
        }

        /// <summary>
        /// A drag needs the left button held and AllowDrag set; otherwise moves over the caption do
        /// nothing.
        /// </summary>
        private void PanelCaption_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
                AllowDrag)
                BeginDrag(e.Location);
        }

        private void _PanelCaption_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_AllowCaptionEdit)
                StartCaptionEdit();
        }

        /// <summary>
        /// The caption box is normally disabled, so enabling it is what makes it editable. Setting
        /// SelectionStart to the old SelectionLength, then clearing the length, leaves the caret at
        /// the end of whatever Select left selected.
        /// </summary>
        private void StartCaptionEdit()
        {
            _UndoText = _TextBoxCaption.Text;
            _TextBoxCaption.Enabled = true;
            _TextBoxCaption.Select();
            _TextBoxCaption.SelectionStart = _TextBoxCaption.SelectionLength;
            _TextBoxCaption.SelectionLength = 0;
        }

        /// <summary>
        /// Raised only after an edit is applied and the final text differs from the text saved at
        /// the start.
        /// </summary>
        public event EventHandler OnCaptionChangedByUser;

        private void EndCaptionEdit(bool apply)
        {
            // Disabling the box below raises Leave, which must not end the edit a second time.
            if (!_TextBoxCaption.Enabled)
                return;
            _TextBoxCaption.Enabled = false;
            // Escape puts the saved text back, so the comparison below finds no change and no
            // event is raised.
            if (apply == false)
                _TextBoxCaption.Text = _UndoText;
            // Pressing Enter without changing the text also raises nothing.
            if (_TextBoxCaption.Text != _UndoText && OnCaptionChangedByUser != null)
                OnCaptionChangedByUser(this, EventArgs.Empty);
        }

        private void _TextBoxCaption_Leave(object sender, EventArgs e)
        {
            EndCaptionEdit(true);
        }

        /// <summary>
        /// Enter arrives as '\r' and applies the edit; character 27 is Escape and discards it.
        /// </summary>
        private void _TextBoxCaption_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                EndCaptionEdit(true);
            else if (e.KeyChar == (Char)27)
                EndCaptionEdit(false);
        }

        Boolean _AllowCaptionEdit;

        public Boolean AllowCaptionEdit
        {
            get
            {
                return _AllowCaptionEdit;
            }
            set
            {
                // Disabling the box here ends an edit in progress without going through
                // EndCaptionEdit. Leave then returns early, so the typed text stays and no event
                // is raised.
                _AllowCaptionEdit = value;
                if (!_AllowCaptionEdit)
                    _TextBoxCaption.Enabled = false;
            }
        }
        /// <summary>
        /// The getter infers the layout from the caption panel's docking, so the dock setting is
        /// the only stored state.
        /// </summary>
        public EnumCaptionLocation CaptionLocation
        {
            get
            {
                if (_PanelCaption.Dock == DockStyle.Left)
                    return EnumCaptionLocation.Left;
                return EnumCaptionLocation.Top;
            }
            set
            {
                // Left layout hides the text box and narrows the panel to a strip; Top restores a
                // full-width bar with visible text.
                if (value == EnumCaptionLocation.Left)
                {
                    _TextBoxCaption.Visible = false;
                    _PanelCaption.Dock = DockStyle.Left;
                    _PanelCaption.Width = CaptionSize;
                }
                else
                {
                    _PanelCaption.Dock = DockStyle.Top;
                    _PanelCaption.Height = CaptionSize;
                    _TextBoxCaption.Visible = true;
                }
            }
        }

        #endregion

        #region Activate

        Boolean _Active;

        /// <summary>
        /// Unchanged values are ignored, so repeated assignments do not repaint the caption.
        /// </summary>
        public Boolean Active
        {
            get
            {
                return _Active;
            }
            set
            {
                if (Active == value)
                    return;
                UpdateActive(value);
            }
        }

        /// <summary>
        /// The caption text box has its own background, so both it and the panel must be recoloured
        /// to look like one bar.
        /// </summary>
        private void UpdateActive(Boolean value)
        {
            _Active = value;
            Color foreColor = _Active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
            Color backColor = _Active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
            _PanelCaption.BackColor = backColor;
            _PanelCaption.ForeColor = foreColor;
            _TextBoxCaption.BackColor = backColor;
            _TextBoxCaption.ForeColor = foreColor;
        }

        public event EventHandler OnActiveChangedByUser;

        /// <summary>
        /// Only an inactive-to-active change raises the event. Nothing in this class sets Active
        /// back to false; only the public Active setter can clear it.
        /// </summary>
        protected void ActivateByUser()
        {
            if (Active)
                return;
            Active = true;
            if (OnActiveChangedByUser != null)
                OnActiveChangedByUser(this, EventArgs.Empty);
        }

        #endregion
    }
}
