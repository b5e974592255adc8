/*
 * A Xamarin.Forms view that holds the data for one toolbar entry as bindable properties: text, two
 * descriptions, a FontAwesome icon, a counter and a command. It works out its own enabled and
 * visible state from that command. When Command is set, the property-changed callback moves the
 * CanExecuteChanged subscription from the old command to the new one and re-evaluates right away,
 * and changing HiddenWhenDisabled also re-evaluates. UpdateDisablingProperties is the one place
 * that state is computed. OnPropertyChanged then passes on visibility changes through
 * IsVisibleChanged and raises a change for the computed ShouldShowSubDescription whenever
 * SubDescription changes.
 */
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Framework
{
    public class SkeletonToolBarItem : View
    {
        #region BindableProperty
        public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SkeletonToolBarItem), Color.White, BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SkeletonToolBarItem), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(SkeletonToolBarItem), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty SubDescriptionProperty =
            BindableProperty.Create(nameof(SubDescription), typeof(string), typeof(SkeletonToolBarItem), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty AwesomeTypeProperty =
            BindableProperty.Create(nameof(AwesomeType), typeof(FontAwesomeTypes), typeof(SkeletonToolBarItem), default(FontAwesomeTypes), BindingMode.TwoWay);

        /// <summary>
        /// Registers OnCommandChanged so that CanExecuteChanged subscriptions follow whichever
        /// command is currently bound.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SkeletonToolBarItem), default(ICommand), BindingMode.TwoWay, null, OnCommandChanged);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(SkeletonToolBarItem), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty HiddenWhenDisabledProperty =
            BindableProperty.Create(nameof(HiddenWhenDisabled), typeof(bool), typeof(SkeletonToolBarItem), false, BindingMode.TwoWay, null, OnHiddenWhenDisabledChanged);

        /// <summary>
        /// Defaults to true; this class only stores the flag and never reads it.
        /// </summary>
        public static readonly BindableProperty CloseParentWhenClickedProperty =
            BindableProperty.Create("CloseParentWhenClicked", typeof(bool), typeof(SkeletonToolBarItem), true, BindingMode.TwoWay);

        public static readonly BindableProperty CounterProperty =
            BindableProperty.Create("Counter", typeof(int), typeof(SkeletonToolBarItem), null, BindingMode.TwoWay);

        public static readonly BindableProperty ShowCounterProperty =
            BindableProperty.Create("ShowCounter", typeof(bool), typeof(SkeletonToolBarItem), false, BindingMode.TwoWay);


        #endregion
        /// <summary>
        /// Raised from OnPropertyChanged on every IsVisible change, including the ones made by
        /// UpdateDisablingProperties; the sender is this item and the event args are null.
        /// </summary>
        public event EventHandler IsVisibleChanged;

        #region Get/Set Properties
        public int Counter
        {
            get => (int)GetValue(CounterProperty);
            set => SetValue(CounterProperty, value);
        }

        public bool CloseParentWhenClicked
        {
            get => (bool)GetValue(CloseParentWhenClickedProperty);
            set => SetValue(CloseParentWhenClickedProperty, value);
        }

        public Xamarin.Forms.Color TextColor
        {
            get => (Xamarin.Forms.Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public bool HiddenWhenDisabled
        {
            get => (bool)GetValue(HiddenWhenDisabledProperty);
            set => SetValue(HiddenWhenDisabledProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string SubDescription
        {
            get => (string)GetValue(SubDescriptionProperty);
            set => SetValue(SubDescriptionProperty, value);
        }

        public FontAwesomeTypes AwesomeType
        {
            get => (FontAwesomeTypes)GetValue(AwesomeTypeProperty);
            set => SetValue(AwesomeTypeProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool ShowCounter
        {
            get => (bool)GetValue(ShowCounterProperty);
            set => SetValue(ShowCounterProperty, value);
        }

        /// <summary>
        /// True only when SubDescription contains a non-whitespace character, so "  " gives false.
        /// It is not bindable itself, so its change notification comes from OnPropertyChanged.
        /// </summary>
        public bool ShouldShowSubDescription => !string.IsNullOrWhiteSpace(SubDescription);
        #endregion

        /// <summary>
        /// Command is set last, after the other properties. Passing a null command leaves IsEnabled
        /// and IsVisible untouched, because the Command callback only evaluates when the new value
        /// is an ICommand.
        /// </summary>
        public SkeletonToolBarItem(string text, string description, ICommand command, FontAwesomeTypes awType = default(FontAwesomeTypes))
        {
            Text = text;
            Description = description;
            AwesomeType = awType;
            Command = command;
        }

        public SkeletonToolBarItem() : this(string.Empty, string.Empty, null)
        { }


        /// <summary>
        /// Re-evaluates with a null sender and null args, so switching the flag shows or hides the
        /// item at once instead of waiting for the next CanExecuteChanged.
        /// </summary>
        private static void OnHiddenWhenDisabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SkeletonToolBarItem button)
                button.CommandCanExecuteChanged(null, null);
        }

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SkeletonToolBarItem button)
            {
                // Unsubscribes the replaced command so it no longer drives this item's state.
                if (oldValue is ICommand oldCommand)
                    oldCommand.CanExecuteChanged -= button.CommandCanExecuteChanged;

                if (newValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += button.CommandCanExecuteChanged;
                    // Evaluates immediately, because the new command may not raise
                    // CanExecuteChanged until its own state changes.
                    button.CommandCanExecuteChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Shared by command events and both property callbacks; the sender and args are ignored.
        /// </summary>
        protected void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateDisablingProperties();
        }

        protected virtual void UpdateDisablingProperties()
        {
            var preVisibilityState = IsVisible;

            // The comparison with == true turns a null Command into false. So no command means
            // disabled, and a command whose CanExecute returns true means enabled.
            IsEnabled = Command?.CanExecute(CommandParameter) == true;
            // With HiddenWhenDisabled true and CanExecute false, IsVisible becomes false; with the
            // flag false, the item stays visible and is only disabled.
            IsVisible = HiddenWhenDisabled ? IsEnabled : true;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base notification for the property goes out before the extra notifications
            // raised below.
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsVisibleProperty.PropertyName)
            {
                IsVisibleChanged?.Invoke(this, null);
            }

            if (propertyName == SubDescriptionProperty.PropertyName)
            {
                // Raised by name because the property is a plain computed getter; the re-entrant
                // call with this name matches neither branch, so it does not loop.
                OnPropertyChanged("ShouldShowSubDescription");
            }
        }
    }
}
