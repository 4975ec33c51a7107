/*
 * Wraps a control in a borderless tool form so it can be torn off a docking host, dragged, snapped
 * to other floating windows and dropped back into a host. A drag starts on the grip: after a
 * hover, a left-button mouse move calls MakeFloatable, which reparents the control into this form
 * and hands the drag to the system move loop. During the move, WndProc passes each WM_MOVING
 * rectangle through TrackLocationAndSize for snapping, and OnMove shows the shared Overlay in the
 * host under the cursor. OnResizeEnd then docks into the overlay's slot if it is showing. Manager,
 * when set, supplies the overlay, host lookup and sibling floaties; otherwise DockingControl does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  public sealed class Floaty : Form, IFloaty {
    #region Consts
    /// <summary>
    /// Largest corner-to-corner distance, in pixels, at which snapping happens; the test is strict,
    /// so exactly 21 does not snap.
    /// </summary>
    private const Int32 MountingDistance = 21;
    private const Int32 WM_MOVING = 0x0216;
    private const Int32 WM_NCHITTEST = 0x0084;
    private const Int32 HTCAPTION = 2;
    private const Int32 WM_LBUTTONUP = 0x0202;
    private const Int32 WM_SYSCOMMAND = 0x0112;
    private const Int32 SC_DRAGMOVE = 0xF012;
    #endregion

    #region Fields
    /// <summary>
    /// Window origin minus cursor position, recorded when floating starts; TrackLocationAndSize
    /// adds it to the cursor to rebuild the window location.
    /// </summary>
    private Point _BoundsShift;
    /// <summary>
    /// Set by MouseHover and cleared by MouseLeave; a left-button move on the grip starts floating
    /// only while it is true.
    /// </summary>
    private Boolean _startFloating;
    #endregion

    #region Ctors
    /// <summary>
    /// Cursor point of the last overlay update, so a move event at the same point does not
    /// reposition the overlay again.
    /// </summary>
    Point _LastCursorPos = Point.Empty;

    private void InitializeComponent () {
      this.SuspendLayout();
      // 
      // Floaty
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(178, 45);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Floaty";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.TransparencyKey = System.Drawing.SystemColors.Control;
      this.ResumeLayout(false);
    }
    /// <summary>
    /// At least one of manager and dockingControl is required because Overlay, Floaties and
    /// FindDockingControl read from whichever is set, preferring manager. Without dockingControl
    /// the control keeps its parent and IsFloating stays false until MakeFloatable.
    /// </summary>
    public Floaty (DockManager manager, IDockingControl dockingControl, Control dockedControl, Control grip) {
      if (dockedControl == null) {
        throw new ArgumentNullException("dockedControl");
      }
      if (grip == null) {
        throw new ArgumentNullException("grip");
      }
      if (manager == null && dockingControl == null) {
        throw new ArgumentException("manager or dockingControl must be not null");
      }

      Manager = manager;
      DockingControl = dockingControl;

      InitializeComponent();
      Control = dockedControl;
      Grip = grip;

      AttachHandlersToGrip();

      if (dockingControl != null) {
        DockTo(dockingControl);
      }
    }
    public Floaty (DockManager manager, Control dockedControl, Control grip) : this(manager, null, dockedControl, grip) { }
    public Floaty (IDockingControl dockingControl, Control dockedControl, Control grip) : this(null, dockingControl, dockedControl, grip) { }
    public Floaty (DockManager manager, Control dockedControl) : this(manager, dockedControl, dockedControl) { }
    public Floaty (IDockingControl dockingControl, Control dockedControl) : this(dockingControl, dockedControl, dockedControl) { }
    #endregion

    #region Properties
    public IDockingControl DockingControl { get; private set; }
    public DockManager Manager { get; private set; }
    public Control Control { get; private set; }
    public Control Grip { get; private set; }
    public Boolean IsFloating { get; private set; }

    /// <summary>
    /// -1 means floating or without a host; otherwise it is the control's index among the host's
    /// children. The setter ignores negative values.
    /// </summary>
    public Int32 ZOrder {
      get {
        if (IsFloating || DockingControl == null) {
          return -1;
        }
        return DockingControl.Control.Controls.GetChildIndex(Control);
      }
      set {
        if (value >= 0 && DockingControl != null) {
          DockingControl.Control.Controls.SetChildIndex(Control, value);
        }
      }
    }
    #endregion

    #region Overrides
    public Boolean FixedSize {
      get {
        return FormBorderStyle == FormBorderStyle.FixedToolWindow;
      }
      set {
      }
    }
    protected override void WndProc (ref System.Windows.Forms.Message m) {
      // Intercept WM_MOVING message to process snapping
      if (m.Msg == WM_MOVING && IsFloating) {
        // LParam points at the proposed screen rectangle; it is read, adjusted and written back in
        // place, so the window moves to the adjusted rectangle.
        WinAPILib.RECT rc = (WinAPILib.RECT)Marshal.PtrToStructure(m.LParam, typeof(WinAPILib.RECT));
        Rectangle rect = (Rectangle)rc;
        TrackLocationAndSize(ref rect);
        rc = (WinAPILib.RECT)rect;
        Marshal.StructureToPtr(rc, m.LParam, false);
      } else if (m.Msg == WM_NCHITTEST && IsFloating) {
        // Reporting every point as caption lets the borderless floating window be dragged from
        // anywhere; returning keeps the base handler from replacing this result.
        m.Result = (IntPtr)HTCAPTION;
        return;
      }

      base.WndProc(ref m);
    }
    #endregion

    public IEnumerable<IFloaty> Floaties {
      get {
        if (Manager != null) {
          return Manager.Floaties;
        }
        return DockingControl.Floaties;
      }
    }

    private Double CalcDistance (double x1, double y1, double x2, double y2) {
      return System.Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
    }
    /// <summary>
    /// Rebuilds the rectangle from the cursor plus _BoundsShift with the proposed size, then picks
    /// the nearest of four corner pairings over all other floating floaties; ties keep the earlier
    /// one. Example: another floaty at (100,100), this window 80 wide with its top-right at
    /// (95,103): distance is sqrt(25+9), about 5.8, so OuterLeft wins and the window moves to X
    /// 100-80=20, Y 100.
    /// </summary>
    private void TrackLocationAndSize (ref Rectangle rect) {
      Rectangle floaty = new Rectangle(Cursor.Position, rect.Size);
      floaty.Offset(_BoundsShift);

      IFloaty overlayFloaty = null;
      EnumMountingSide side = EnumMountingSide.None;
      Double minDistance = MountingDistance;
      foreach (IFloaty ext_floaty in Floaties) {
        if (ext_floaty != this && ext_floaty.IsFloating) {
          Rectangle bounds = ext_floaty.Bounds;

          // Own top-right to the other's top-left: place this window to its left.
          Double distance = CalcDistance(floaty.Right, floaty.Top, bounds.X, bounds.Y);
          if (distance < minDistance) {
            minDistance = distance;
            overlayFloaty = ext_floaty;
            side = EnumMountingSide.OuterLeft;
          }

          // Own bottom-left to the other's top-left: place this window above it.
          distance = CalcDistance(floaty.Left, floaty.Top + floaty.Height, bounds.X, bounds.Y);
          if (distance < minDistance) {
            minDistance = distance;
            overlayFloaty = ext_floaty;
            side = EnumMountingSide.OuterTop;
          }

          // Own top-left to the other's top-right: place this window to its right.
          distance = CalcDistance(floaty.Left, floaty.Top, bounds.X + bounds.Width, bounds.Y);
          if (distance < minDistance) {
            minDistance = distance;
            overlayFloaty = ext_floaty;
            side = EnumMountingSide.OuterRight;
          }

          // Own top-left to the other's bottom-left: place this window below it.
          distance = CalcDistance(floaty.Left, floaty.Top, bounds.X, bounds.Y + bounds.Height);
          if (distance < minDistance) {
            minDistance = distance;
            overlayFloaty = ext_floaty;
            side = EnumMountingSide.OuterBottom;
          }
        }
      }
      if (overlayFloaty == null) {
        rect = floaty;
        return;
      }
      switch (side) {
        case EnumMountingSide.OuterLeft: rect.X = overlayFloaty.Bounds.X - this.Width; rect.Y = overlayFloaty.Bounds.Y; break;
        case EnumMountingSide.OuterRight: rect.X = overlayFloaty.Bounds.X + overlayFloaty.Bounds.Width; rect.Y = overlayFloaty.Bounds.Y; break;
        case EnumMountingSide.OuterBottom: rect.X = overlayFloaty.Bounds.X; rect.Y = overlayFloaty.Bounds.Y + overlayFloaty.Bounds.Height; break;
        case EnumMountingSide.OuterTop: rect.X = overlayFloaty.Bounds.X; rect.Y = overlayFloaty.Bounds.Y - this.Height; break;
      }
    }
    /// <summary>
    /// Read first because both DockByReplaceOverlay and HideOverlay clear Overlay.DockingControl,
    /// and that host still needs UpdateSize afterwards.
    /// </summary>
    protected override void OnResizeEnd (EventArgs e) {
      IDockingControl dockingControl = Overlay.DockingControl;
      if (Overlay.Visible && Overlay.DockingControl != null) {
        DockByReplaceOverlay();
      } else {
        HideOverlay();
      }
      if (dockingControl != null) {
        dockingControl.UpdateSize();
      }
      base.OnResizeEnd(e);
    }
    public Overlay Overlay {
      get {
        if (Manager != null) {
          return Manager.Overlay;
        }
        return DockingControl.Overlay;
      }
    }
    public IDockingControl FindDockingControl (Point pt) {
      if (Manager != null) {
        return Manager.FindDockingControl(pt);
      }
      if (DockingControl.HitTest(pt)) {
        return DockingControl;
      }
      return null;
    }
    protected override void OnMove (EventArgs e) {
      if (IsDisposed) {
        return;
      }
      // The cursor, not the window, picks the host: with none, the overlay is hidden and its old
      // host resized; with a host and a new cursor point, the overlay moves there and both hosts
      // get UpdateSize.
      Point pt = Cursor.Position;
      IDockingControl dockingControl = FindDockingControl(pt);
      IDockingControl oldDockingControl = Overlay.DockingControl;
      if (dockingControl == null) {
        HideOverlay();
        if (oldDockingControl != null) {
          oldDockingControl.UpdateSize();
        }
      } else if (_LastCursorPos != pt) {
        _LastCursorPos = pt;
        ShowOverlay(dockingControl, pt);
        dockingControl.UpdateSize();
        if (oldDockingControl != null) {
          oldDockingControl.UpdateSize();
        }
      }
      base.OnMove(e);
    }
    /// <summary>
    /// Only a floating window is shown: owned by the main form with a manager, otherwise by the
    /// host control when it has no owner yet.
    /// </summary>
    public void Show () {
      if (Visible || !IsFloating) {
        return;
      }
      if (Manager != null) {
        base.Show(Manager.MainForm);
        Control.Show();
        return;
      } else {
        if (this.Owner == null && DockingControl != null) {
          base.Show(DockingControl.Control);
        } else {
          base.Show();
        }
      }

      Control.Show();
    }
    public void Hide () {
      if (Visible) {
        base.Hide();
      }
      Control.Hide();
    }
    public new void Close () {
      base.Close();
    }
    public new void Show (IWin32Window win) {
      Show();
    }
    public Boolean HitTest (Point pt) {
      Point local = Control.PointToClient(pt);
      return Control.Bounds.Contains(local);
    }
    private void HideOverlay () {
      Overlay.Hide();
      Overlay.DockingControl = null;
    }
    /// <summary>
    /// Makes the shared overlay a child-level placeholder with the control's margin and this
    /// window's client size, then gives it the child index of the control under the cursor, or
    /// sends it back when there is none.
    /// </summary>
    private void ShowOverlay (IDockingControl overlayHost, Point cursorPos) {
      Overlay.TopLevel = false;
      Overlay.Margin = Control.Margin;
      Overlay.Dock = DockStyle.None;
      Rectangle bounds = RectangleToScreen(ClientRectangle);
      Overlay.DockingControl = overlayHost;
      if (Overlay.Size != bounds.Size) {
        Overlay.Size = bounds.Size;
      }

      Control overlayCtrl = overlayHost.Control.GetChildAtPoint(overlayHost.Control.PointToClient(cursorPos));
      if (overlayCtrl == null) {
        Overlay.SendToBack();
      } else {
        if (overlayCtrl != Overlay) {
          Int32 index = overlayHost.Control.Controls.GetChildIndex(overlayCtrl);
          overlayHost.Control.Controls.SetChildIndex(Overlay, index);
        }
      }

      Overlay.Visible = true;
    }
    /// <summary>
    /// offsetx and offsety are the grabbed point inside the control, subtracted so that point stays
    /// under the cursor. A control that is its own grip gets 18 by 28 extra, then each side is
    /// capped at 600: 700 by 40 becomes 600 by 68.
    /// </summary>
    private void MakeFloatable (Point location, Int32 offsetx, Int32 offsety) {
      Point loc = location;

      Size sz = Control.Size;
      if (Control.Equals(Grip)) {
        sz.Width += 18;
        sz.Height += 28;
      }
      if (sz.Width > 600) {
        sz.Width = 600;
      }
      if (sz.Height > 600) {
        sz.Height = 600;
      }

      Control.Parent = this;
      Control.Dock = DockStyle.Fill;
      TransparencyKey = Control.BackColor;

      // The button-up ends the grip's press before the window takes over the drag.
      WinAPILib.SendMessage(Grip.Handle, WM_LBUTTONUP, 0, 0);

      loc.X -= offsetx;
      loc.Y -= offsety;

      Location = loc;
      ClientSize = sz;

      // Set before Show, which returns early unless floating, and before the drag so WndProc
      // snaps.
      IsFloating = true;
      _BoundsShift = new Point(Bounds.Location.X - Cursor.Position.X, Bounds.Location.Y - Cursor.Position.Y);

      this.Show();
      // Starts the system move loop, so the held button keeps dragging the window.
      WinAPILib.SendMessage(Handle, WM_SYSCOMMAND, SC_DRAGMOVE, 0);
    }
    private void MakeFloatable (Int32 offsetx, Int32 offsety) {
      MakeFloatable(Cursor.Position, offsetx, offsety);
    }
    public void MakeFloatable (Point location) {
      MakeFloatable(location, 0, 0);
    }
    private void DockTo (IDockingControl dockingControl) {
      Hide();
      Control.Visible = false;
      Control.Parent = dockingControl.Control;
      Control.Dock = DockStyle.None;

      Grip.Visible = true;
      Control.Visible = true;
      Control.SendToBack();

      IsFloating = false;
      dockingControl.Attach(this);
    }
    /// <summary>
    /// Size and child index are read before HideOverlay clears the host; the control then takes
    /// that slot and size, the host becomes DockingControl, and Docking is raised. Nothing happens
    /// without a pending host.
    /// </summary>
    private void DockByReplaceOverlay () {
      IDockingControl dockingControl = Overlay.DockingControl;
      if (dockingControl == null) {
        return;
      }
      Size sz = Overlay.Size;
      Int32 index = dockingControl.Control.Controls.GetChildIndex(Overlay);
      HideOverlay();
      Hide();

      Control.Visible = false;
      Control.Parent = dockingControl.Control;
      Control.Size = sz;
      Grip.Visible = true;
      dockingControl.Control.Controls.SetChildIndex(Control, index);
      Control.Visible = true;
      IsFloating = false;
      DockingControl = dockingControl;

      if (Docking != null) {
        Docking(this, EventArgs.Empty);
      }
    }
    private void AttachHandlersToGrip () {
      Grip.MouseMove += Grip_MouseMove;
      Grip.MouseHover += Grip_MouseHover;
      Grip.MouseLeave += Grip_MouseLeave;
    }
    private void DetachHandleFromGrip () {
      Grip.MouseMove -= Grip_MouseMove;
      Grip.MouseHover -= Grip_MouseHover;
      Grip.MouseLeave -= Grip_MouseLeave;
    }

    #region Handlers
    private void Grip_MouseHover (object sender, EventArgs e) {
      _startFloating = true;
    }
    private void Grip_MouseLeave (object sender, EventArgs e) {
      _startFloating = false;
    }
    /// <summary>
    /// A separate grip adds its Left and Top, so grip at (4,2) and cursor at (3,5) within it gives
    /// an offset of (7,7).
    /// </summary>
    private void Grip_MouseMove (Object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Left && _startFloating) {
        if (Grip != Control) {
          MakeFloatable(Grip.Left + e.X, Grip.Top + e.Y);
        } else {
          MakeFloatable(e.X, e.Y);
        }
      }
    }
    public event EventHandler Docking;
    #endregion

    Point IFloaty.Location {
      get { return Location; }
      set { Location = value; }
    }
  }
}
