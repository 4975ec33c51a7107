/*
 * A FlowLayoutPanel that serves as a docking target by wrapping itself in a
 * DockingControlExtender, which provides its IDockingControl role. The extender's two notification
 * events are routed to UpdateSize and UpdateFloatiesSize, and a resize of the panel also calls
 * UpdateFloatiesSize before the base resize handling runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  public class DockingContainer : FlowLayoutPanel {
    #region Fields

    DockingControlExtender _Extender;
    private System.ComponentModel.IContainer components = null;

    #endregion

    #region Ctors

    public DockingContainer () {
      InitializeComponent();
      // InitializeComponent runs first, so the 444 by 89 size is already set when the extender is
      // built.
      _Extender = new DockingControlExtender(this);
      _Extender.OnNeedUpdateSize += new EventHandler(_Extender_OnUpdateSize);
      _Extender.OnNeedUpdateFloatiesSize += new EventHandler(_Extender_OnNeedUpdateFloatiesSize);
    }

    #endregion

    #region Event handlers

    void _Extender_OnUpdateSize (Object sender, EventArgs e) {
      UpdateSize();
    }
    void _Extender_OnNeedUpdateFloatiesSize (Object sender, EventArgs e) {
      UpdateFloatiesSize();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Callers reach the docking behaviour through this extender; the panel itself does not
    /// implement IDockingControl.
    /// </summary>
    public IDockingControl DockingInterface { get { return _Extender; } }

    #endregion

    #region Methods

    public void UpdateSize () {
    }

    private void UpdateFloatiesSize () {
    }

    protected override void OnResize (EventArgs eventargs) {
      UpdateFloatiesSize();
      base.OnResize(eventargs);
    }

    protected override void Dispose (Boolean disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent () {
      this.SuspendLayout();
      // 
      // DockingContainer
      // 
      this.Size = new System.Drawing.Size(444, 89);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
