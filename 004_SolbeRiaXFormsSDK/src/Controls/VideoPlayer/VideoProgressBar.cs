/*
 * A progress bar whose bindable Completion value is not set as Progress directly. It drives a 100
 * ms linear ProgressTo animation toward the new value.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.VideoPlayer
{
    public class VideoProgressBar : ProgressBar
    {
        public static readonly BindableProperty CompletionProperty =
            BindableProperty.Create(nameof(Completion), typeof(double), typeof(VideoProgressBar), default(double), BindingMode.TwoWay, propertyChanged: UpdateCompletion);


        public double Completion
        {
            get => (double)GetValue(CompletionProperty);
            set => SetValue(CompletionProperty, value);
        }

        private static void UpdateCompletion(BindableObject bindable, object oldValue, object newValue)
        {
            // NaN completions are ignored, so the bar keeps its last progress. Other values
            // animate from the current progress.
            if (bindable is VideoProgressBar progressBar && newValue is double completion && !double.IsNaN(completion))
                progressBar.ProgressTo(completion, 100, Easing.Linear);
        }
    }
}
