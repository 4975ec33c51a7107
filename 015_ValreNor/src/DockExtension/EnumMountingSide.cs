namespace ValreNor.DockExtension {
  /// <summary>
  /// Side of another floating panel that a dragged panel snaps to.
  /// </summary>
  public enum EnumMountingSide {
    None,
    OuterLeft,
    OuterTop,
    OuterRight,
    OuterBottom
  }
}
