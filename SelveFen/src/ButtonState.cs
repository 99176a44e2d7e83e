/*
 * Four button display states stored as a short, Normal being zero.
 */
namespace SelveFen
{
    public enum ButtonState : short
    {
        Normal = 0,
        Hot = 1,
        Pressed = 2,
        Disabled = 3,
    }
}
