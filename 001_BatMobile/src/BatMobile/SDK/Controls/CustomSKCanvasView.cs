/*
 * Extends the SkiaSharp Forms canvas view with a bindable command slot whose argument type carries
 * a point and a boolean flag.
 */
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class CustomSKCanvasView : SKCanvasView
    {

        /// <summary>
        /// Registered with no default value, so the getter returns null until a value is set or
        /// bound.
        /// </summary>
        public static readonly BindableProperty TestTouchCommandProperty = BindableProperty.Create(
           propertyName: "TestTouchCommand",
           returnType: typeof(Command<TestTouchArgs>),
           declaringType: typeof(CustomSKCanvasView));

        public Command<TestTouchArgs> TestTouchCommand
        {
            get { return (Command<TestTouchArgs>)GetValue(TestTouchCommandProperty); }
            set { SetValue(TestTouchCommandProperty, value); }
        }
    }

    public class TestTouchArgs
    {
        public Point Location { get; set; }
        public bool Touched { get; set; }
    }
}
