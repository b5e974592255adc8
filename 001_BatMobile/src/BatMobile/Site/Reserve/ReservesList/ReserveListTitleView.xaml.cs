/*
 * Xamarin.Forms view that holds two bindable view models, one for the reserve list's columns and
 * one for its sort and search, and calls Unload on both when the view is unloaded.
 */
using System;
using BatMobile.Site.Reserve.ReservesList;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.ReservesList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReserveListTitleView : ContentView
    {
        /// <summary>
        /// Created with no default value or change callback, so the property stays null until a
        /// binding or the setter supplies a view model.
        /// </summary>
        public static readonly BindableProperty ColumnsViewModelProperty = BindableProperty.Create(nameof(ColumnsViewModel), typeof(ReservesListColumnsTemplateViewModel), typeof(ReserveListTitleView));

        public ReservesListColumnsTemplateViewModel
            ColumnsViewModel
        {
            get => (ReservesListColumnsTemplateViewModel) GetValue(ColumnsViewModelProperty);
            set => SetValue(ColumnsViewModelProperty, value);
        }

        public static readonly BindableProperty SortSearchViewModelProperty = BindableProperty.Create(nameof(SortSearchViewModel), typeof(ReservesListSortSearchViewModel), typeof(ReserveListTitleView));

        public ReservesListSortSearchViewModel
            SortSearchViewModel
        {
            get => (ReservesListSortSearchViewModel) GetValue(SortSearchViewModelProperty);
            set => SetValue(SortSearchViewModelProperty, value);
        }

        public ReserveListTitleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both view models must be set before the view unloads; if either is still null, its
        /// Unload call throws.
        /// </summary>
        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            ColumnsViewModel.Unload();
            SortSearchViewModel.Unload();
        }
    }
}
