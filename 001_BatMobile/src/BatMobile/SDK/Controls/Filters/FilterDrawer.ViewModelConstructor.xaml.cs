/*
 * Picks a display mode from the filter view model's type, and ties that view model's loading to
 * the drawer's appearing animation: the loading flag is set when the animation begins, and loading
 * starts once it ends.
 */
using BatMobile.SDK.Controls.Filters.Filter;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Filters
{
    public partial class FilterDrawer : Drawer
    {
        public DrawerMode Mode { get; set; }

        public FilterDrawer(FilterViewModelBase filterVM) : base(filterVM)
        {
            // Runs before InitializeComponent, so Mode is already set when the XAML content is
            // built.
            ComputeModeWithVM(filterVM);

            InitializeComponent();
        }

        #region Overrides

        private void ComputeModeWithVM(FilterViewModelBase vm)
        {
            switch (vm)
            {
                // Date view models get Date mode; string view models and any other type, null
                // included, fall to String.
                case DateFilterViewModel _:
                    Mode = DrawerMode.Date;
                    break;
                case StringFilterViewModel _:
                default:
                    Mode = DrawerMode.String;
                    break;
            }
        }

        #endregion

        #region EVENTS

        private void RangeMaxEntry_Completed(object sender, EventArgs e)
        {
            // Only a range view model's maximum is validated; any other binding context ignores
            // the event.
            if (BindingContext is RangeFilterViewModel rangeVM)
                rangeVM.ValidateMaxValue();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

            if (BindingContext is FilterViewModelBase filter)
                filter.LoadVMAsync();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();

            if (BindingContext is FilterViewModelBase filter)
                filter.IsLoading = true;
        }

        #endregion
    }
}
