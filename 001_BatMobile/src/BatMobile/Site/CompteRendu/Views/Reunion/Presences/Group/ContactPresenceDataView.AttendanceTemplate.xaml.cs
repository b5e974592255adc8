/*
 * Builds, in code, the data template for one selectable attendance button and the view model that
 * wraps a single attendance value for it. Each button takes its colour, label and selection state
 * from its item, a MinuteAttendanceViewModel. Its enabled state and the command it runs come from
 * the BindingContext of the thisPresence grid. Triggers change the fill when the item is selected
 * or editing is not allowed. Setting Attendance also raises change notifications for the colour
 * and name derived from it, so bound buttons and labels refresh.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.CompteRendu.Assignation;
using Humanizer;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
    public partial class ContactPresenceDataView : ContentView
    {
        /// <summary>
        /// Defaults to false and binds two-way, so a value the view sets is written back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty IsLightProperty =
            BindableProperty.Create("IsLight", typeof(bool), typeof(ContactPresenceDataView), false, BindingMode.TwoWay);

        public bool IsLight
        {
            get => (bool)GetValue(IsLightProperty);
            set => SetValue(IsLightProperty, value);
        }

        private ContactPresenceDataView cpdv;
        private Grid thisPresence;
        private RoundedButton callButton;

        public ContactPresenceDataView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loader of the attendance template that the built view instantiates.
        /// </summary>
        private sealed class AttendanceTemplate
        {
            internal object[] parentValues;
            internal ContactPresenceDataView root;
            /// <summary>
            /// Each call builds a new DataTemplate and creates one fresh button from it.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateAttendanceTemplate().CreateContent();
        }

        private DataTemplate CreateAttendanceTemplate()
        {
            return new DataTemplate(() =>
            {
                var attendanceButton = new RoundedButton();
                // The source is the thisPresence grid, not the item, so editability follows the
                // page-level context that thisPresence holds when the template creates its
                // content.
                attendanceButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CanProfileEdit", source: thisPresence));
                attendanceButton.SetValue(RoundedButton.PaddingProperty, new Thickness(12, 4));
                attendanceButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                attendanceButton.SetValue(RoundedButton.RadiusProperty, new CornerRadius(10));
                // White is the fallback fill that the triggers below override.
                attendanceButton.SetValue(RoundedButton.BackgroundColorProperty, Color.White);
                attendanceButton.SetBinding(RoundedButton.BorderColorProperty, new Binding("PresenceColor"));
                attendanceButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.SelectAttendanceCommand", source: thisPresence));
                // The item itself is passed to SelectAttendanceCommand, so the command knows which
                // attendance was tapped.
                attendanceButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

                // While IsSelected is true, the button is filled with the item's own
                // PresenceColor, and it returns to white when the value turns false.
                var selectedTrigger = new DataTrigger(typeof(RoundedButton))
                {
                    Binding = new Binding("IsSelected"),
                    Value = true
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = RoundedButton.BackgroundColorProperty,
                    Value = new Binding("PresenceColor")
                });
                attendanceButton.Triggers.Add(selectedTrigger);

                // When CanProfileEdit is false, a fixed background is set, which also marks the
                // button as read-only.
                var readOnlyTrigger = new DataTrigger(typeof(RoundedButton))
                {
                    Binding = new Binding("BindingContext.CanProfileEdit", source: thisPresence),
                    Value = false
                };
                readOnlyTrigger.Setters.Add(new Setter
                {
                    Property = RoundedButton.BackgroundColorProperty,
                    Value = Color.FromHex("#F0F0F0")
                });
                attendanceButton.Triggers.Add(readOnlyTrigger);

                var presenceLabel = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                presenceLabel.SetBinding(Label.TextColorProperty, new Binding("PresenceColor"));
                presenceLabel.SetBinding(Label.TextProperty, new Binding("PresenceName"));

                // A selected button is filled with PresenceColor, so the label turns white to stay
                // readable against it.
                var labelSelectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = true
                };
                labelSelectedTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = Color.White
                });
                presenceLabel.Triggers.Add(labelSelectedTrigger);

                attendanceButton.SetValue(ContentView.ContentProperty, presenceLabel);
                return attendanceButton;
            });
        }
    }

    public class MinuteAttendanceViewModel : ObservableObject
    {
        private MinuteAttendance _attendance;
        private bool _isSelected;
        /// <summary>
        /// PresenceColor and PresenceName are computed from Attendance, so all three notifications
        /// are raised together.
        /// </summary>
        public MinuteAttendance Attendance { get => _attendance; set {
                _attendance = value;
                OnPropertyChanged("Attendance");
                OnPropertyChanged("PresenceColor");
                OnPropertyChanged("PresenceName");
            } }
        /// <summary>
        /// The notification is raised on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected { get => _isSelected ; set {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            } }

        /// <summary>
        /// The value is computed on each read and never cached, which keeps it in step with
        /// Attendance.
        /// </summary>
        public Color PresenceColor { get => Attendance.AttendanceToColor(); }
        public string PresenceName { get => Attendance.AttendanceToString(); }

        public MinuteAttendanceViewModel(MinuteAttendance attendance)
        {
            // Assigning through the setter rather than the field keeps one path for updates and
            // their notifications.
            Attendance = attendance;
        }
    }
}
