/*
 * Represents one step of a wizard as a Xamarin.Forms view. Bindable properties hold its titles and
 * tab height, and plain properties track focus, open and single-step state. Every setter raises a
 * change notification so XAML bindings refresh. The computed properties IsMainTitleNotEmpty and
 * StepClosed have no storage, so the values they depend on raise their notifications. The open and
 * cancel commands are supplied after construction through InitOpenCancelCommand.
 */
using System;
using SolbeRia.XForms.SDK.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Animations.Actions;

namespace BatMobile.SDK.Controls.Wizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardStep : ContentView
    {
        private bool _oneStepOnly;

        /// <summary>
        /// Defaults to 0 when never set.
        /// </summary>
        public static readonly BindableProperty OngletHeightProperty = BindableProperty.Create(nameof(OngletHeight), typeof(double), typeof(WizardStep), 0d);

        public double OngletHeight
        {
            get => (double) GetValue(OngletHeightProperty);
            set => SetValue(OngletHeightProperty, value);
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(WizardStep));

        public static readonly BindableProperty MainTitleProperty = BindableProperty.Create(nameof(MainTitle), typeof(string), typeof(WizardStep), null, BindingMode.OneWay, null, OnMainTitleChanged);

        public string MainTitle
        {
            get => (string)GetValue(MainTitleProperty);
            set => SetValue(MainTitleProperty, value);
        }

        public bool IsMainTitleNotEmpty => !string.IsNullOrEmpty(MainTitle);

        /// <summary>
        /// IsMainTitleNotEmpty is computed, so bindings only re-read it through this notification.
        /// For example, when MainTitle goes from null to "A", it turns true and is announced here.
        /// </summary>
        private static void OnMainTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WizardStep pv)
            {
                pv.OnPropertyChanged("IsMainTitleNotEmpty");
            }
        }

        /// <summary>
        /// A plain property rather than a bindable one, so it can't be a binding target. Its setter
        /// raises a notification even when the value is unchanged.
        /// </summary>
        public bool OneStepOnly
        {
            get => _oneStepOnly;
            set
            {
                _oneStepOnly = value;
                OnPropertyChanged("OneStepOnly");
            }
        }

        /// <summary>
        /// Null until InitOpenCancelCommand runs.
        /// </summary>
        public Command OpenCommand { get; set; }

        public Command CancelCommand { get; set; }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public IndirectBinding SelectedItemDisplayBinding { get; set; }

        /// <summary>
        /// Starts true, so a new step begins focused.
        /// </summary>
        private bool _stepFocused = true;

        public bool StepFocused
        {
            get => _stepFocused;
            set
            {
                _stepFocused = value;
                OnPropertyChanged("StepFocused");
            }
        }

        private bool _stepOpened = true;

        public bool StepOpened
        {
            get => _stepOpened;
            set
            {
                _stepOpened = value;
                OnPropertyChanged("StepOpened");
                // StepClosed is derived, so its change is announced here as well.
                OnPropertyChanged("StepClosed");
            }
        }

        public bool StepClosed => !StepOpened;

        public WizardStep()
        {
            InitializeComponent();
            // On Android only, an empty tap recognizer with no command or handler is attached.
            if(Device.RuntimePlatform == Device.Android)
                GestureRecognizers.Add(new TapGestureRecognizer());
        }

        /// <summary>
        /// Replaces both commands and notifies so bindings pick up the new instances.
        /// </summary>
        public void InitOpenCancelCommand(Action cmdOpen, Action cmdCancel)
        {
            OpenCommand = new Command(cmdOpen);
            CancelCommand = new Command(cmdCancel);
            OnPropertyChanged("OpenCommand");
            OnPropertyChanged("CancelCommand");
        }
    }
}
