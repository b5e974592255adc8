/*
 * Extends a content button with bindable properties for long-press, pan-end and drag settings,
 * each a static BindableProperty field paired with a wrapper property that reads and writes it
 * through GetValue and SetValue. The class only stores these values and calls none of the commands
 * it holds, so whatever invokes them lives outside this code. LongPressed and
 * LongPressPositioningEnabled share one change callback, which raises a change notice for the
 * derived LongPressActivated so bindings to it stay current. The constructor strips a tap gesture
 * recognizer present at that moment.
 */
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Buttons
{
    using Point = Xamarin.Forms.Point;
    using Xamarin.Essentials;

    public class ExtendedButton : ContentButton
    {
        /// <summary>
        /// Shares its change callback with LongPressPositioningEnabled, so bindings to
        /// LongPressActivated refresh when either input changes.
        /// </summary>
        public static readonly BindableProperty LongPressedProperty =
            BindableProperty.Create("LongPressed", typeof(bool), typeof(ExtendedButton), false, BindingMode.OneWayToSource, propertyChanged: LongPressPositioningChanged);

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.Create("LongPressCommand", typeof(Command), typeof(ExtendedButton), null);

        public static readonly BindableProperty LongPressCommandParameterProperty =
            BindableProperty.Create("LongPressCommandParameter", typeof(object), typeof(ExtendedButton), null);

        /// <summary>
        /// Default is null, so anything reading PanEndCommand must handle a missing command.
        /// </summary>
        public static readonly BindableProperty PanEndCommandProperty =
            BindableProperty.Create("PanEndCommand", typeof(Command<Tuple<object, Point>>), typeof(ExtendedButton), null);

        public static readonly BindableProperty PanEndCommandParameterProperty =
            BindableProperty.Create("PanEndCommandParameter", typeof(object), typeof(ExtendedButton), null);

        /// <summary>
        /// Typed as Command&lt;Point&gt;, so each execution receives a Point rather than a separate
        /// parameter object.
        /// </summary>
        public static readonly BindableProperty LongPressUpdateCommandProperty =
            BindableProperty.Create("LongPressUpdateCommand", typeof(Command<Point>), typeof(ExtendedButton),
                                    null);

        public static readonly BindableProperty LongPressConfirmedCommandProperty =
            BindableProperty.Create("LongPressConfirmedCommand", typeof(Command), typeof(ExtendedButton), null);

        public static readonly BindableProperty LongPressConfirmedCommandParameterProperty =
            BindableProperty.Create("LongPressConfirmedCommandParameter", typeof(object), typeof(ExtendedButton), null);

        /// <summary>
        /// Defaults to true, so LongPressActivated simply follows LongPressed until positioning is
        /// switched off.
        /// </summary>
        public static readonly BindableProperty LongPressPositioningEnabledProperty =
            BindableProperty.Create("LongPressPositioningEnabled", typeof(bool), typeof(ExtendedButton), true, propertyChanged: LongPressPositioningChanged);

        /// <summary>
        /// Defaults to false; setting it only changes the stored flag in this class.
        /// </summary>
        public static readonly BindableProperty IsDraggableProperty =
            BindableProperty.Create("IsDraggable", typeof(bool), typeof(ExtendedButton), false);

        /// <summary>
        /// default(DragMode) is the enum value backed by zero.
        /// </summary>
        public static readonly BindableProperty DragModeProperty =
            BindableProperty.Create("DragMode", typeof(DragMode), typeof(ExtendedButton), default(DragMode));

        public static readonly BindableProperty DragContextProperty =
            BindableProperty.Create("DragContext", typeof(object), typeof(ExtendedButton), null);

        public object DragContext
        {
            get => GetValue(DragContextProperty);
            set => SetValue(DragContextProperty, value);
        }

        public Command LongPressCommand
        {
            // A plain cast, so an unset property yields null here rather than an empty command.
            get => (Command)GetValue(LongPressCommandProperty);
            set => SetValue(LongPressCommandProperty, value);
        }

        public object LongPressCommandParameter
        {
            get => GetValue(LongPressCommandParameterProperty);
            set => SetValue(LongPressCommandParameterProperty, value);
        }

        public Command<Point> LongPressUpdateCommand
        {
            get => (Command<Point>)GetValue(LongPressUpdateCommandProperty);
            set => SetValue(LongPressUpdateCommandProperty, value);
        }

        public Command LongPressConfirmedCommand
        {
            get => (Command)GetValue(LongPressConfirmedCommandProperty);
            set => SetValue(LongPressConfirmedCommandProperty, value);
        }

        public object LongPressConfirmedCommandParameter
        {
            get => GetValue(LongPressConfirmedCommandParameterProperty);
            set => SetValue(LongPressConfirmedCommandParameterProperty, value);
        }

        /// <summary>
        /// The parameter pairs an object with a Point in one tuple.
        /// </summary>
        public Command<Tuple<object, Point>> PanEndCommand
        {
            // The stored object is cast to the full generic tuple command type; an unset property
            // returns null.
            get => (Command<Tuple<object, Point>>)GetValue(PanEndCommandProperty);
            set => SetValue(PanEndCommandProperty, value);
        }

        public object PanEndCommandParameter
        {
            get => GetValue(PanEndCommandParameterProperty);
            set => SetValue(PanEndCommandParameterProperty, value);
        }

        /// <summary>
        /// With OneWayToSource binding mode, a value assigned here is pushed to the bound source,
        /// while changes on the source are not copied back into this property.
        /// </summary>
        public bool LongPressed
        {
            get => (bool)GetValue(LongPressedProperty);
            set => SetValue(LongPressedProperty, value);
        }

        public bool LongPressPositioningEnabled
        {
            // Assigning a new value runs LongPressPositioningChanged, the same callback as
            // LongPressed.
            get => (bool)GetValue(LongPressPositioningEnabledProperty);
            set => SetValue(LongPressPositioningEnabledProperty, value);
        }

        /// <summary>
        /// True only when both flags hold. For example, LongPressed true with positioning disabled
        /// gives false.
        /// </summary>
        public bool LongPressActivated => LongPressed && LongPressPositioningEnabled;

        public bool IsDraggable
        {
            get => (bool)GetValue(IsDraggableProperty);
            set => SetValue(IsDraggableProperty, value);
        }

        public DragMode DragMode
        {
            get => (DragMode)GetValue(DragModeProperty);
            set => SetValue(DragModeProperty, value);
        }

        /// <summary>
        /// Removes only the first tap recognizer present at construction, if any; recognizers added
        /// later stay.
        /// </summary>
        public ExtendedButton()
        {
            // The "is" test also matches subclasses of TapGestureRecognizer, and FirstOrDefault
            // stops at the first match, so with two tap recognizers one survives.
            var tgr = GestureRecognizers.FirstOrDefault(gr => gr is TapGestureRecognizer);
            // FirstOrDefault gives null when no tap recognizer exists, in which case nothing is
            // removed.
            if (tgr != null)
            {
                GestureRecognizers.Remove(tgr);
            }
        }

        /// <summary>
        /// LongPressActivated is computed and has no bindable property, so it must be announced by
        /// hand whenever one of its inputs changes.
        /// </summary>
        private static void LongPressPositioningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback receives a plain BindableObject; the pattern match skips any object
            // that is not an ExtendedButton, so no notice is raised for it.
            if (bindable is ExtendedButton button)
            {
                // Raised whether or not the computed value changed, for example when LongPressed
                // flips while positioning is disabled and LongPressActivated stays false.
                button.OnPropertyChanged(nameof(LongPressActivated));
            }
        }
    }
}
