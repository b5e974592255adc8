/*
 * Stack layout renderer that feeds Touch and GenericMotion events into a GestureDetector and
 * forwards the listener's swipes to the element when it implements ISwipable. The touch handlers
 * are attached only while the element is not InputTransparent. OnPropertyChanged adds or removes
 * them when that property changes, so a transparent layout takes no gestures.
 */
using Android.Content;
using Android.Views;
using SolbeRia.XForms.SDK.Controls.Interactive;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
	public class InteractiveStackLayoutRenderer : VisualElementRenderer<StackLayout>
    {
        private readonly GestureDetector _detector;
        private readonly GestureListener _listener;

        public InteractiveStackLayoutRenderer(Context context) : base(context)
        {
            _listener = new GestureListener();
            _detector = new GestureDetector(context, _listener);

            // The swipe subscription is made once here and lasts for the renderer's lifetime,
            // across element changes.
            _listener.OnSwipe += OnSwipe;
        }

        private void HandleGenericMotion(object sender, Android.Views.View.GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        private void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A string literal is compared with the bindable property name, so only
            // InputTransparent changes toggle the handlers.
            if(e.PropertyName == "InputTransparent")
            {
                if (Element.InputTransparent)
                {
                    GenericMotion -= HandleGenericMotion;
                    Touch -= HandleTouch;
                }
                else
                {
                    GenericMotion += HandleGenericMotion;
                    Touch += HandleTouch;
                }
            }
        }

        /// <summary>
        /// The as-cast means a layout that does not implement ISwipable simply ignores swipes.
        /// </summary>
        private void OnSwipe(object sender, SwipeEventArgs e)
        {
            (Element as ISwipable)?.OnSwipeChanged(e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<StackLayout> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                // Here e.OldElement refers to the old element being released.
                e.OldElement.PropertyChanged -= OnPropertyChanged;
                // On release, the property subscription on the old element and both touch handlers
                // are removed together.
                GenericMotion -= HandleGenericMotion;
                Touch -= HandleTouch;
            }

            if (e.OldElement == null)
            {
                // The first element gets the property subscription, and touch handlers only if it
                // starts out not InputTransparent; later changes are handled by OnPropertyChanged.
                Element.PropertyChanged += OnPropertyChanged;
                if (!Element.InputTransparent)
                {
                    GenericMotion += HandleGenericMotion;
                    Touch += HandleTouch;
                }
            }
        }
    }
}
