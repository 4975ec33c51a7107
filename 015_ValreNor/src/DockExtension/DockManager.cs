/*
 * Keeps the list of docking controls for one main form and answers lookups over it: by control, by
 * screen point, and the floaties of all registered controls together. Register and UnRegister keep
 * each control's Manager back-reference in step with the list. One Overlay, created here, is
 * shared by every floaty that uses this manager.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValreNor.DockExtension {
  public class DockManager {
    public DockManager (Form mainForm) {
      MainForm = mainForm;
      DockingControls = new List<IDockingControl>();
      Overlay = new Overlay();
    }

    private List<IDockingControl> DockingControls { get; set; }
    public Form MainForm { get; private set; }

    public void Register (IDockingControl dockingControl) {
      if (!DockingControls.Contains(dockingControl)) {
        DockingControls.Add(dockingControl);
        dockingControl.Manager = this;
      }
    }
    public void UnRegister (IDockingControl dockingControl) {
      if (DockingControls.Remove(dockingControl)) {
        dockingControl.Manager = null;
      }
    }

    public IDockingControl this [Control dockingControl] {
      get {
        return DockingControls.FirstOrDefault(ext_r => ext_r.Control == dockingControl);
      }
    }

    public Overlay Overlay { get; private set; }
    /// <summary>
    /// The first registered control, in registration order, whose HitTest accepts pt wins; the
    /// result is null if none does.
    /// </summary>
    public IDockingControl FindDockingControl (Point pt) {
      return DockingControls.FirstOrDefault(docking => docking.HitTest(pt));
    }

    public IEnumerable<IFloaty> Floaties {
      get {
        return DockingControls.SelectMany(docking => docking.Floaties);
      }
    }
  }
}
