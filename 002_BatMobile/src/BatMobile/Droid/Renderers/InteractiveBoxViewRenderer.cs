/*
 * Turns raw touch and generic motion events on a BoxView into swipe and tap callbacks. Each event
 * is passed to a GestureDetector driven by a GestureListener. The listener's OnSwipe and OnTapped
 * events go to the element when it implements ISwipable or ITappable. The input handlers are
 * attached when an element is first set, unless it is input-transparent, and removed when the
 * element goes away. They are also toggled whenever InputTransparent changes, so a transparent box
 * receives no gestures.
 */
using Xamarin.Forms;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using SolbeRia.XForms.SDK.Droid;
using Android.Views;
using SolbeRia.XForms.SDK.Utils;
using System.ComponentModel;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.Droid.Renderers
{
    public class InteractiveBoxViewRenderer : BoxRenderer
    {
        /// <summary>
        /// Both the detector and the listener are created once in the constructor and shared by
        /// every element this renderer shows.
        /// </summary>
        readonly GestureDetector _detector;
        readonly GestureListener _listener;

        public InteractiveBoxViewRenderer(Context context) : base(context)
        {
            _listener = new();
            _detector = new(context, _listener);

            _listener.OnSwipe += OnSwipe;
            _listener.OnTapped += OnTapped;
        }

        private void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        private void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Only InputTransparent changes act here: true removes both input handlers and returns,
        /// false adds them again.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.InputTransparentProperty.PropertyName && Element is not null)
            {
                if (Element.InputTransparent is true)
                {
                    GenericMotion -= HandleGenericMotion;
                    Touch -= HandleTouch;
                    return;
                }

                GenericMotion += HandleGenericMotion;
                Touch += HandleTouch;
            }
        }

        private void OnSwipe(object sender, SwipeEventArgs e)
        {
            // Swipes and taps are forwarded only when the element implements the matching
            // interface. Otherwise the gesture is silently dropped.
            if (Element is ISwipable swipable)
            {
                swipable.OnSwipeChanged(e);
            }
        }

        private void OnTapped(object sender, SolbeRia.XForms.SDK.PointEventArgs e)
        {
            if (Element is ITappable tappable)
            {
                tappable.OnTapped(e);
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            // A null NewElement means the renderer is being detached. Unhooking the old element's
            // PropertyChanged stops it from calling back into this renderer.
            if (e.NewElement is null)
            {
                e.OldElement.PropertyChanged -= OnPropertyChanged;
                GenericMotion -= HandleGenericMotion;
                Touch -= HandleTouch;
            }

            // A null OldElement marks the first attachment. Element already refers to the new
            // element because the base call has set it.
            if (e.OldElement is null)
            {
                Element.PropertyChanged += OnPropertyChanged;
                if (Element.InputTransparent is false)
                {
                    GenericMotion += HandleGenericMotion;
                    Touch += HandleTouch;
                }

            }

        }


    }
}
