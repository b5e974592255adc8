/*
 * Reports whether the on-screen keyboard is shown, and hides it.
 */
namespace SolbeRia.XForms.SDK.Services
{
    public interface IKeyboardService
    {
        bool IsKeyboardCurrentlyShown();
        void HideKeyboard();
    }
}
