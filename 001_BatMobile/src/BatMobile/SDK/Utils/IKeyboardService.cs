/*
 * Checks whether the on-screen keyboard is shown, and hides it.
 */
namespace BatMobile.SDK.Utils
{
    public interface IKeyboardService
    {
        bool IsKeyboardCurrentlyShown();
        void HideKeyboard();
    }
}
