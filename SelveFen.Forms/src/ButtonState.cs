namespace SelveFen.Forms
{
  /// <summary>
  /// マウスカーソルが上にきた場合にどう表示するか
  /// </summary>
  public enum ButtonState : short
  {
    /// <summary>
    /// Default look when the cursor is off the button.
    /// </summary>
    Normal,
    Hot,
    Pressed,
    Disabled,
    // Names the callers also use for the same four looks (ControlPaint, SelveFen.UI.Import's load buttons).
    Hovered = Hot,
    Selected = Disabled,
    Checked = Pressed,
    Pushed = Disabled,
  }
}
