/*
 * Progress bar whose bindable Completion value animates the bar toward each new value rather than
 * setting the progress directly.
 */
using Xamarin.Forms;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class VideoProgressBar : ProgressBar
    {
        public VideoProgressBar()
        {

        }

        /// <summary>
        /// Two-way by default, so a bound source also receives values set on the bar.
        /// </summary>
        public static readonly BindableProperty CompletionProperty =
            BindableProperty.Create("Completion", //propertyName
                typeof(double),                   //returnType
                typeof(VideoProgressBar),           //declaringType
                0.0,                              //defaultValue
                BindingMode.TwoWay,               //defaultBindingMode
                propertyChanged: UpdateCompletion //propertyChanged - static method name called after Completion property value changed directly or by Binding. 
                );

        public double Completion
        {
            get { return (double)GetValue(CompletionProperty); }
            set { SetValue(CompletionProperty, value); }
        }

        static void UpdateCompletion(BindableObject bindable, object oldValue, object newValue)
        {
            // Non-double and NaN values are ignored; otherwise the bar animates linearly over 100
            // ms, e.g. Completion going from 0.2 to 0.5 moves the bar from 0.2 to 0.5 over that
            // time.
            if (bindable is VideoProgressBar && newValue is double)
            {
                double valueRounded = (double) newValue;

                if (!double.IsNaN(valueRounded))
                {
                    var progressBarInstance = (VideoProgressBar)bindable;
                    progressBarInstance.ProgressTo(valueRounded, 100, Easing.Linear);
                }
            }
        }
    }
}
