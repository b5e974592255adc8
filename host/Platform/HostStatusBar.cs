// Stand-in for the SDK's Android StatusBarHelper (005 Utils): this screen has no status bar nor soft
// buttons bar, so both are 0 high (what Android gives when it can't tell).
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostStatusBar : IStatusBar
    {
        public float GetStatusBarHeight() => 0;

        public float GetSoftButtonsBarHeight() => 0;
    }
}
