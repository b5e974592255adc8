/*
 * Fades a view in or out over Length milliseconds, split into two equal halves. IsEnabled switches
 * at the midpoint, and IsVisible switches at the start of a fade-in or at the end of a fade-out.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.TriggerActions {
    public class FadeEnableAction : TriggerAction<VisualElement>
    {
        public bool Enable { get; set; }
        public int Length { get; set; }

        public FadeEnableAction()
        {
            Length = 300;
        }

        protected async override void Invoke(VisualElement view) {
            try {
                if (Enable) {
                    view.IsVisible = true;
                    view.Opacity = 0;
                    // Integer division, so the default 300 gives two 150 ms fades.
                    await view.FadeTo(0.5, (uint)Length / 2);
                    view.IsEnabled = true;
                    await view.FadeTo(1, (uint)Length / 2);
                }
                else {
                    view.Opacity = 1;
                    await view.FadeTo(0.5, (uint)Length / 2);
                    view.IsEnabled = false;
                    await view.FadeTo(0, (uint)Length / 2);
                    view.IsVisible = false;
                }
            } catch {
                // Errors are only logged, so the view may be left at an intermediate opacity.
                DebugHelper.ConsoleTrace("FadeEnableAction : erreur", DebugHelper.TraceType.Error);
            }
        }
    }
}
