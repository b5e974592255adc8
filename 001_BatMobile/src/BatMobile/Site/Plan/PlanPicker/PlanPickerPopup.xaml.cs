/*
 * Shows a plan picker bound to the given PlanPickerViewModel, recomputes a bindable column width
 * whenever it is resized, and clears the view model's selected plan when it disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.PlanPicker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanPickerPopup
    {
        private const double _maxColumnWidth = 180;

        private double _columnWidth;
        public double ColumnWidth
        {
            get => _columnWidth;
            set
            {
                _columnWidth = value;
                // Raises change notification so bindings on ColumnWidth refresh.
                OnPropertyChanged();
            }
        }

        public PlanPickerPopup(PlanPickerViewModel vm)
        {
            BindingContext = vm;

            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Half the width minus 20, capped at 180: width 300 gives 130, width 500 gives 180.
            ColumnWidth = Math.Min(_maxColumnWidth, width / 2 - 20);

            base.OnSizeAllocated(width, height);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is PlanPickerViewModel vm)
                vm.SetSelectedPlan(null);
        }
    }
}
