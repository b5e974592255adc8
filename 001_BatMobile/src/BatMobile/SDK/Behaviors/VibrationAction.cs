/*
 * Vibrates the device for Duration milliseconds through Xamarin.Essentials when a visual element
 * target exists. The element is only checked for presence and is never changed.
 */
using SolbeRia.XForms.SDK.Animations;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Behaviors
{
    [Preserve(AllMembers = true)]
    public class VibrationAction : AnimationBase, IAction
    {
        public Task<bool> Execute(object sender, object parameter)
        {
            VisualElement element;

            // A TargetObject that is not a VisualElement gives false; the method does not fall
            // back to sender.
            if (TargetObject != null)
                element = TargetObject as VisualElement;
            else
                element = sender as VisualElement;

            if (element == null)
                return Task.FromResult(false);

            // Every exception from vibrating is caught, so the action still returns true on
            // devices that cannot vibrate.
            try
            {
                // Duration is read as milliseconds, so a value of 250 gives a quarter-second
                // vibration.
                var vibrationTimeSpan = TimeSpan.FromMilliseconds(Duration);
                Vibration.Vibrate(vibrationTimeSpan);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occured.
            }

            return Task.FromResult(true);
        }
    }
}
