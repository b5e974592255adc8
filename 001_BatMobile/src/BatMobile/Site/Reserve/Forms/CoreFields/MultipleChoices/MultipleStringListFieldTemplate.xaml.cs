/*
 * A Xamarin.Forms field template for a multi-select list of string options, with commands to
 * toggle an option, clear all selections and expand or collapse the list. Each selection path
 * changes IsSelected on option view models and then calls SelectionChanged on the bound
 * MultipleStringListFieldViewModel, so that view model can update after every change.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using BatMobile.Site.Reserve.Forms.CoreFields.Lists;
using System;

namespace BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleStringListFieldTemplate : FieldTemplateBase
    {

        /// <summary>
        /// Bindable so the XAML can bind to it; defaults to -1 and flows one way only.
        /// </summary>
        public static readonly BindableProperty ExpansionHeightProperty = BindableProperty.Create(nameof(ExpansionHeight), typeof(double), typeof(MultipleStringListFieldTemplate), (double)-1, BindingMode.OneWay);

        public double ExpansionHeight
        {
            get
            {
                return (double)GetValue(ExpansionHeightProperty);
            }
            set
            {
                SetValue(ExpansionHeightProperty, value);
            }
        }

        private bool _isExpanded;
        public bool IsExpanded 
        { 
            get
            {
                return _isExpanded;
            }
            set
            {
                // Raises change notification even when the value is unchanged.
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public Command ClearCommand { get; }

        public Command SelectionCommand { get; }

        public Command ListToggleCommand { get; }

        public MultipleStringListFieldTemplate()
        {
            // Clear and toggle can run only while the template is enabled; SelectionCommand has no
            // such guard and checks IsEditable in its handler instead.
            ClearCommand = new Command(
                execute: OnClearCommand,
                canExecute: () => IsEnabled
            );

            ListToggleCommand = new Command(
                execute: OnListToggleCommand,
                canExecute: () => IsEnabled
            );

            SelectionCommand = new Command(
               execute: OnSelectionCommand
            );

            // Commands are assigned first so they are already set when InitializeComponent builds
            // the XAML bindings to these get-only properties.
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Mirrors each IsEditable change into the view model, so a read-only field hides its
            // clear button.
            if (propertyName.Equals(nameof(IsEditable))
                && BindingContext is MultipleStringListFieldViewModel c)
            {
                c.IsClearButtonVisible = IsEditable;
            }

        }

        private void OnSelectionCommand(object sender)
        {
            // Does nothing unless the parameter is an option, the context is the list view model
            // and the field is editable.
            if (sender is SelectableStringOptionViewModel o
                && BindingContext is MultipleStringListFieldViewModel c
                && IsEditable == true)
            {
                o.IsSelected = !o.IsSelected;
                c.SelectionChanged();
            }
        }

        private void OnListToggleCommand()
        {
            IsExpanded = !IsExpanded;
        }

        private void OnClearCommand()
        {
            if (BindingContext is MultipleStringListFieldViewModel c)
            {
                // Deselects every currently selected option, then notifies the view model once.
                foreach (var item in c.SelectedOptions)
                {
                    item.IsSelected = false;
                }

                c.SelectionChanged();
            }
        }


        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Does not change IsSelected itself; it only tells the view model that a checkbox
            // changed.
            if (BindingContext is MultipleStringListFieldViewModel c)
            {
                c.SelectionChanged();
            }
        }
    }

}
