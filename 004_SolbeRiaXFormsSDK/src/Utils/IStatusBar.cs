/*
 * Gives the heights of the status bar and the soft buttons bar as floats.
 */
namespace SolbeRia.XForms.SDK.Utils {
    public interface IStatusBar {
        float GetStatusBarHeight();
        float GetSoftButtonsBarHeight();
    }
}
