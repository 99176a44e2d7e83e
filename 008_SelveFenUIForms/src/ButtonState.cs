namespace SelveFen.UI.Forms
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
  }
}
