// Stand-in for both Android KeyboardServices, the app's (002 Droid/SDK) and the SDK's (005 Services):
// no soft keyboard here, so it is never shown and hiding it does nothing.
namespace BatMobile.Host.Platform
{
    public class HostKeyboardService : BatMobile.SDK.Utils.IKeyboardService, SolbeRia.XForms.SDK.Services.IKeyboardService
    {
        public bool IsKeyboardCurrentlyShown() => false;

        public void HideKeyboard()
        {
        }
    }
}
