/*
 * A row of radio buttons keeps its bound list of state view models in step with the integer
 * SelectedState. When either the list or the selected value changes, the view model whose
 * CorrespondingStateValue matches becomes CurrentStateVM and is flagged selected. A label is
 * placed over the current button through LabelPositionX. Its position is refreshed by raising
 * PropertyChanged after selection changes, size allocation and layout changes of the items
 * control. The layout subscription is made through a weak handler and is removed in the unload
 * handler.
 */
#pragma warning disable RCS1036, RCS1163 // Remove unused parameter, Unused parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.StateRadioButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateRadioButtons : ContentView
    {
        /// <summary>
        /// Width of one button; half of it is added in LabelPositionX to reach the button's centre.
        /// </summary>
        public static readonly double RadioButtonSize = 30;

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command<int>), typeof(StateRadioButtons), default(Command<int>), BindingMode.TwoWay);

        /// <summary>
        /// With the default of 0, assigning StateValues selects the view model whose
        /// CorrespondingStateValue equals 0, if there is one.
        /// </summary>
        public static readonly BindableProperty SelectedStateProperty = BindableProperty.Create("SelectedState", typeof(int), typeof(StateRadioButtons), 0, BindingMode.TwoWay, null, OnSelectedStateChanged);

        public static readonly BindableProperty StateValuesProperty = BindableProperty.Create("StateValues", typeof(IList<StateRadioButtonViewModel>), typeof(StateRadioButtons), default(IList<StateRadioButtonViewModel>), BindingMode.TwoWay, propertyChanged: StateValuesChanged);

        private WeakEventHandler<EventArgs> _itemsControlLayoutChangedHandler;
        private StateRadioButtonViewModel _currentStateVM;

        public Command<int> Command
        {
            get => (Command<int>)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public int SelectedState
        {
            get => (int)GetValue(SelectedStateProperty);
            set => SetValue(SelectedStateProperty, value);
        }

        public StateRadioButtonViewModel CurrentStateVM
        {
            get => _currentStateVM;
            set
            {
                _currentStateVM = value;
                // The value must not be null, since it is flagged here; this setter never clears
                // the previous view model, so the callers clear flags themselves.
                _currentStateVM.IsSelected = true;
                OnPropertyChanged("CurrentStateVM");
                OnPropertyChanged("LabelPositionX");
            }
        }
        public double LabelPositionX {
            get{
                if(StateValues != null && CurrentStateVM != null)
                {
                    // A view model that is not in the list gives index -1, which is passed on to
                    // GetItemPositionX.
                    var currentStateIndex = StateValues.Contains(CurrentStateVM) ? StateValues.IndexOf(CurrentStateVM) : -1;
                    // Centres the label on the button: item X 60, control X 10, label width 40
                    // gives 60 + 10 - 20 + 15 = 65, so the label's centre is 85, the same as the
                    // button's centre (60 + 10 + 15).
                    return this.itemsControl.GetItemPositionX(currentStateIndex) + this.itemsControl.X - (this.stateLabel.Width / 2) + RadioButtonSize / 2;
                }
                return 0;
            }
        }

        public IList<StateRadioButtonViewModel> StateValues
        {
            get => (IList<StateRadioButtonViewModel>)GetValue(StateValuesProperty);
            set => SetValue(StateValuesProperty, value);
        }

        public StateRadioButtons()
        {
            InitializeComponent();

            // HACK: There's an issue on iOS where the titles of the StateRadioButtons will get positioned incorrectly
            // if you leave the page and then come back.
            _itemsControlLayoutChangedHandler = new WeakEventHandler<EventArgs>(ItemsControlLayoutChanged);
            // Every layout pass of the items control makes the label position be read again.
            itemsControl.LayoutChanged += _itemsControlLayoutChangedHandler.Handler;
        }

        private static void StateValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var stateRadioButtons = bindable as StateRadioButtons;

            if (stateRadioButtons != null && stateRadioButtons.StateValues != null)
            {
                foreach (var state in stateRadioButtons.StateValues)
                {
                    // Each state is cleared before it is matched. If nothing matches,
                    // CurrentStateVM keeps its earlier view model.
                    state.IsSelected = false;
                    if (state.CorrespondingStateValue.Equals(stateRadioButtons.SelectedState))
                    {
                        stateRadioButtons.CurrentStateVM = state;
                    }
                }
            }
        }

        private static void OnSelectedStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var stateRadioButtons = bindable as StateRadioButtons;
            
            if (stateRadioButtons != null && stateRadioButtons.StateValues != null)
            {
                foreach (var state in stateRadioButtons.StateValues)
                {
                    // The match uses object Equals against the boxed new value; the view model for
                    // the old value is unflagged in the same pass.
                    if (state.CorrespondingStateValue.Equals(newValue)) 
                    {
                        stateRadioButtons.CurrentStateVM = state;
                    }
                    if (state.CorrespondingStateValue.Equals(oldValue)) 
                    {
                        state.IsSelected = false;
                    }
                }
                // Raised even when no view model matched the new value.
                stateRadioButtons.OnPropertyChanged("LabelPositionX");
            }
        }

        private void ItemsControlLayoutChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("LabelPositionX");
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            // After unload, layout changes of the items control no longer move the label.
            itemsControl.LayoutChanged -= _itemsControlLayoutChangedHandler.Handler;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A new size can shift the items and the label width, so the position is read again.
            OnPropertyChanged("LabelPositionX");
        }
    }
}
