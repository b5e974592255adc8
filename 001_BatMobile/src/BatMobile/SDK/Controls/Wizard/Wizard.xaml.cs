/*
 * Implements a stacked step-by-step panel: WizardStep views added to Items are placed at the
 * bottom of an AbsoluteLayout, and the enabled ones are mirrored in EnabledItems, whose positions
 * serve as step indices everywhere else. Moving forward opens and focuses a step, sets
 * CurrentIndex and slides the earlier steps up by one TRANSLATE_UNIT per position of distance.
 * Moving back closes the later steps and slides the earlier ones down by the number that had been
 * open. Navigation is driven by WizardOpened, IndexToMoveTo, each step's own open and cancel
 * commands, OpenNext and OpenIndex. When OneStepOnly is true, step navigation and animation are
 * skipped, and these paths only close or cancel the wizard.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Wizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wizard : ContentView
    {
        /// <summary>
        /// Vertical offset applied per position between a step and the current step, so the earlier
        /// steps stay partly visible above it.
        /// </summary>
        private static readonly int TRANSLATE_UNIT = 40;

        /// <summary>
        /// Defaults to true so that the constructor's assignment to false is a real change and runs
        /// the true-to-false branch of IsOpenedChanged.
        /// </summary>
        public static readonly BindableProperty WizardOpenedProperty =
            BindableProperty.Create(
                "WizardOpened",
                typeof(bool),
                typeof(Wizard), true,
                BindingMode.TwoWay,
                null,
                IsOpenedChanged);
        /// <summary>
        /// OneWayToSource: the control writes this value and pushes it to the bound source; it is
        /// set only by OpenFocusStep and RefocusStep.
        /// </summary>
        public static readonly BindableProperty CurrentIndexProperty =
            BindableProperty.Create(
                "CurrentIndex",
                typeof(int),
                typeof(Wizard), 0,
                BindingMode.OneWayToSource);
        /// <summary>
        /// Uses -1 as "no pending move"; OpenIndex writes -1 back when it finishes, and TwoWay mode
        /// sends that reset to the bound source.
        /// </summary>
        public static readonly BindableProperty IndexToMoveToProperty =
            BindableProperty.Create(
                "IndexToMoveTo",
                typeof(int),
                typeof(Wizard), -1,
                BindingMode.TwoWay,
                null,
                IndexToMoveToChanged);
        public static readonly BindableProperty CloseWizardCommandProperty =
            BindableProperty.Create(
                "CloseWizardCommand",
                typeof(ICommand),
                typeof(Wizard), null,
                BindingMode.OneWay);
        public static readonly BindableProperty ValidationViewProperty =
            BindableProperty.Create(
                "ValidationView",
                typeof(View),
                typeof(Wizard), null,
                BindingMode.OneWay);
        public static readonly BindableProperty CanCloseOnBackgroundTappedProperty =
            BindableProperty.Create(
                "CanCloseOnBackgroundTapped",
                typeof(bool),
                typeof(Wizard), true,
                BindingMode.OneWay);
        public static readonly BindableProperty CancelWizardCommandProperty =
            BindableProperty.Create(
                "CancelWizardCommand",
                typeof(ICommand),
                typeof(Wizard), null,
                BindingMode.OneWay);
        public static readonly BindableProperty OneStepOnlyProperty =
            BindableProperty.Create(
                "OneStepOnly",
                typeof(bool),
                typeof(Wizard), false,
                BindingMode.OneWay);

        /// <summary>
        /// Last size from OnSizeAllocated; both stay 0 until the first allocation, so
        /// NeedMeasureReset sizes everything to 0 before then.
        /// </summary>
        private double _width;
        private double _height;



        #region Bindable Properties

        public bool OneStepOnly
        {
            get => (bool)GetValue(OneStepOnlyProperty);
            set => SetValue(OneStepOnlyProperty, value);
        }

        public bool CanCloseOnBackgroundTapped
        {
            get => (bool)GetValue(CanCloseOnBackgroundTappedProperty);
            set => SetValue(CanCloseOnBackgroundTappedProperty, value);
        }

        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        public int IndexToMoveTo
        {
            get => (int)GetValue(IndexToMoveToProperty);
            set => SetValue(IndexToMoveToProperty, value);
        }

        public View ValidationView
        {
            get => (View)GetValue(ValidationViewProperty);
            set => SetValue(ValidationViewProperty, value);
        }

        public ObservableCollection<WizardStep> Items { get; set; }

        public List<WizardStep> EnabledItems { get; set; }

        public bool WizardOpened
        {
            get => (bool)GetValue(WizardOpenedProperty);
            set => SetValue(WizardOpenedProperty, value);
        }

        /// <summary>
        /// Computed from WizardOpened with no backing store, so IsOpenedChanged raises its change
        /// notification by hand.
        /// </summary>
        public bool WizardClosed => !WizardOpened;

        public ICommand CloseWizardCommand
        {
            get => (ICommand)GetValue(CloseWizardCommandProperty);
            set => SetValue(CloseWizardCommandProperty, value);
        }

        public ICommand CancelWizardCommand
        {
            get => (ICommand)GetValue(CancelWizardCommandProperty);
            set => SetValue(CancelWizardCommandProperty, value);
        }

        #endregion



        #region Creator

        public Wizard()
        {
            Items = new ObservableCollection<WizardStep>();
            EnabledItems = new List<WizardStep>();

            // Runs before the CollectionChanged subscription because the handler uses the absolute
            // layout and mainGrid that InitializeComponent creates.
            InitializeComponent();

            Items.CollectionChanged += Items_CollectionChanged;

            WizardOpened = false;
        }

        /// <summary>
        /// Negative values, including the -1 reset that OpenIndex writes, and the current index are
        /// ignored. This is async void, so the caller does not wait for the move to finish.
        /// </summary>
        private static async void IndexToMoveToChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Wizard wizard && !wizard.OneStepOnly)
            {
                if ((int)newValue >= 0 && (int)newValue != wizard.CurrentIndex)
                {
                    await wizard.OpenIndex((int)newValue);
                }
            }
        }

        private static void IsOpenedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Wizard wizard)
            {
                wizard.OnPropertyChanged("WizardClosed");
                // false to true: open and focus the first enabled step, if there is one.
                if (oldValue is bool oldB && !oldB && newValue is bool newB && newB)
                {
                    if (wizard.EnabledItems.Count > 0)
                    {
                        wizard.OpenFocusStep(0);
                    }
                }
                else if (oldValue is bool oldB2 && oldB2 && newValue is bool newB2 && !newB2)
                {
                    foreach (WizardStep step in wizard.EnabledItems)
                    {
                        step.StepOpened = false;
                        step.StepFocused = false;
                    }
                    wizard.CloseWizardCommand?.Execute(null);
                }
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are handled; NewItems is null for actions such as Reset, hence the
            // empty fallback.
            foreach (object item in e.NewItems ?? new List<object>())
            {
                if (item is WizardStep step)
                {
                    // Add to Enabled Items
                    if (step.IsEnabled)
                    {
                        EnabledItems.Add(step);
                    }
                    step.PropertyChanged += Step_PropertyChanged;

                    // Add to Layout
                    absolute.Children.Add(step, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
                    // IndexOf runs when a command fires, not now, so it follows later changes to
                    // EnabledItems. Cancel on the first enabled step gives -1, which RefocusStep
                    // turns into closing and cancelling the wizard.
                    step.InitOpenCancelCommand(
                        // Open ==> Back
                        async () => await RefocusStep(EnabledItems.IndexOf(step)),
                        // Cancel ==> Back - 1
                        async () => await RefocusStep(EnabledItems.IndexOf(step) - 1));

                    // Default close
                    if (EnabledItems.IndexOf(step) != 0)
                    {
                        step.StepOpened = false;
                    }
                }
            }

            NeedMeasureReset();
        }

        private void Step_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is WizardStep step)
            {
                // Keeps EnabledItems in step with IsEnabled. A re-enabled step is appended at the
                // end, so its index follows the order of enabling, not its place in Items.
                if (e.PropertyName == nameof(WizardStep.IsEnabled))
                {
                    bool alreadyIn = EnabledItems.Contains(step);

                    if (step.IsEnabled && !alreadyIn)
                    {
                        EnabledItems.Add(step);
                    }
                    else if (!step.IsEnabled && alreadyIn)
                    {
                        EnabledItems.Remove(step);
                    }
                }
            }
        }

        #endregion



        #region Private methods

        /// <summary>
        /// True when 0 &lt;= index &lt; EnabledItems.Count; it also ends the recursion in RiseStep,
        /// DownStep and CloseStep.
        /// </summary>
        private bool IndexIsInItems(int index)
        {
            return EnabledItems.Count > index && index >= 0;
        }

        private void OpenFocusStep(int index)
        {
            if (!OneStepOnly)
            {
                if (IndexIsInItems(index))
                {
                    EnabledItems[index].StepOpened = true;
                    EnabledItems[index].StepFocused = true;
                    CurrentIndex = index;
                }
            }
        }

        private async Task UnfocusStep(int index)
        {
            if (!OneStepOnly)
            {
                if (IndexIsInItems(index))
                {
                    EnabledItems[index].StepFocused = false;

                    await RiseStep(index);
                }
            }
        }

        /// <summary>
        /// Moves step index and, recursively, every step below it to (CurrentIndex - i) * -40. For
        /// example, after OpenStep(3) sets CurrentIndex to 3, steps 2, 1 and 0 go to -40, -80 and
        /// -120 together.
        /// </summary>
        private async Task RiseStep(int index)
        {
            if (!OneStepOnly)
            {
                if (IndexIsInItems(index))
                {
                    WizardStep view = EnabledItems[index];
                    await Task.WhenAll(
                            view.TranslateTo(0, (CurrentIndex - index) * -TRANSLATE_UNIT, 150, Easing.CubicOut),
                            RiseStep(index - 1));
                }
            }
        }

        /// <summary>
        /// Shifts step index and every earlier step down by count * 40 from where it is now,
        /// undoing the rise for the count steps that were closed.
        /// </summary>
        private async Task DownStep(int index, int count)
        {
            if (!OneStepOnly)
            {
                if (IndexIsInItems(index))
                {
                    WizardStep view = EnabledItems[index];
                    await Task.WhenAll(
                            view.TranslateTo(0, view.TranslationY + (TRANSLATE_UNIT * count), 150, Easing.CubicOut),
                            DownStep(index - 1, count));
                }
            }
        }

        /// <summary>
        /// Closes and unfocuses every step from index to the end and returns how many of them were
        /// open. Steps already closed are reset but not counted.
        /// </summary>
        private int CloseStep(int index)
        {
            if (!OneStepOnly && IndexIsInItems(index))
            {
                bool wasOpened = EnabledItems[index].StepOpened;
                EnabledItems[index].StepOpened = false;
                EnabledItems[index].StepFocused = false;
                return wasOpened ? 1 + CloseStep(index + 1) : CloseStep(index + 1);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// OpenFocusStep must run first so that CurrentIndex already equals index when RiseStep
        /// works out the offsets of the earlier steps.
        /// </summary>
        private async Task OpenStep(int index)
        {
            if (!OneStepOnly)
            {
                if (IndexIsInItems(index))
                {
                    OpenFocusStep(index);

                    await UnfocusStep(index - 1);
                }
            }
        }

        /// <summary>
        /// Example: CurrentIndex 3 and steps 0 to 3 open at -120, -80, -40 and 0. RefocusStep(1)
        /// closes steps 2 and 3 (count 2), then DownStep(1, 2) moves step 1 to 0 and step 0 to -40.
        /// </summary>
        private async Task RefocusStep(int index)
        {
            if (!OneStepOnly && IndexIsInItems(index))
            {
                int count = CloseStep(index + 1);
                EnabledItems[index].StepFocused = true;

                await DownStep(index, count);

                CurrentIndex = index;
            }
            else if (index < 0)
            {
                if (!OneStepOnly)
                {
                    WizardOpened = false;
                }
                CancelWizardCommand?.Execute(null);
            }
        }

        private void BackgroundTapped(object sender, EventArgs e)
        {
            // Taps are ignored while the keyboard service reports the keyboard as shown.
            if (CanCloseOnBackgroundTapped && !DependencyService.Get<IKeyboardService>().IsKeyboardCurrentlyShown())
            {
                WizardOpened = false;
                CancelWizardCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Centers mainGrid at full height, with its width capped at 500. Example: a 360 by 640
        /// size gives steps 360 wide with OngletHeight 320; 800 by 1400 gives 500 and 600.
        /// </summary>
        private void NeedMeasureReset()
        {
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0.5, 0.5, Math.Min(500, _width), 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.PositionProportional);

            foreach (WizardStep item in Items)
            {
                item.OngletHeight = Math.Min(600, _height / 2);
                item.WidthRequest = Math.Min(500, _width);
            }
        }

        #endregion



        #region Overrides

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            _width = width;
            _height = height;

            NeedMeasureReset();
        }

        #endregion



        #region Public methods

        /// <summary>
        /// Opens the first enabled step whose StepClosed is true; if there is none, or OneStepOnly
        /// is set, it closes the wizard instead.
        /// </summary>
        public async Task OpenNext()
        {
            if (!OneStepOnly)
            {
                foreach (WizardStep step in EnabledItems)
                {
                    if (step.StepClosed)
                    {
                        await OpenStep(EnabledItems.IndexOf(step));
                        return;
                    }
                }
            }
            WizardOpened = false;
        }

        public async Task OpenIndex(int index)
        {
            if (!OneStepOnly && IndexIsInItems(index))
            {
                // Opens one step at a time, because each OpenStep both raises the earlier steps
                // and advances CurrentIndex by one; the loop ends because index is in range.
                if (index > CurrentIndex)
                {
                    while (CurrentIndex != index)
                    {
                        await OpenStep(CurrentIndex + 1);
                    }
                }
                else
                {
                    await RefocusStep(index);
                }
            }
            else
            {
                // An index past the last enabled step closes the wizard; a negative index does
                // nothing.
                if (index >= EnabledItems.Count)
                {
                    WizardOpened = false;
                }
            }

            IndexToMoveTo = -1;
        }

        #endregion
    }
}
