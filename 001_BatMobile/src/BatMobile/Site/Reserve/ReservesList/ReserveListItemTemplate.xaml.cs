/*
 * Renders one reserve row as a list cell whose field views come from FieldTemplate, one view per
 * column. Each field view gets its grid column from the column's Index, the column object itself,
 * the cell's BindingContext as its reserve, and a search word read through ViewModelBase.
 * FieldTemplate is assigned before InitializeComponent, so it is already set while the markup
 * loads. When the bound ReserveItemViewModel raises ItemRefreshed, every child of gridTemplated
 * has its bindings re-read.
 */
using System;

using BatMobile.Site.Reserve.Item;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.ReservesList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReserveListItemTemplate : ViewCell
	{
        public static readonly BindableProperty IsSelectionModeActiveProperty = BindableProperty.Create(nameof(IsSelectionModeActive), typeof(Boolean), typeof(ReserveListItemTemplate));
        public bool IsSelectionModeActive
        {
            get { return (bool)GetValue(IsSelectionModeActiveProperty); }
            set { SetValue(IsSelectionModeActiveProperty, value); }
        }

        /// <summary>
        /// Parent list view model; the search-word binding in FieldTemplate resolves its path
        /// through this property.
        /// </summary>
        public static readonly BindableProperty ViewModelBaseProperty = BindableProperty.Create(nameof(ViewModelBase), typeof(ReservesListViewModelBase), typeof(ReserveListItemTemplate));

        public ReservesListViewModelBase ViewModelBase
        {
            get { return (ReservesListViewModelBase)GetValue(ViewModelBaseProperty); }
            set { SetValue(ViewModelBaseProperty, value); }
        }

        /// <summary>
        /// Item view model currently subscribed to; meaningful only once _contextChanged is true.
        /// </summary>
        private ReserveItemViewModel _resVM;
        public DataTemplate FieldTemplate { get; set; }

        /// <summary>
        /// Becomes true after the first subscription, signalling that a handler exists on _resVM
        /// and must be removed before switching.
        /// </summary>
        private bool _contextChanged = false;

        public ReserveListItemTemplate()
        {
            FieldTemplate = new DataTemplate(() =>
            {
                var templated = new ListItemTemplates.FieldListTemplate();
                templated.SetBinding(Grid.ColumnProperty, nameof(ReservesListColumnViewModel.Index));
                templated.SetBinding(ListItemTemplates.FieldListTemplate.ColumnProperty, ".");
                templated.SetBinding(ListItemTemplates.FieldListTemplate.ReserveProperty, new Binding(nameof(BindingContext), source: this));
                // The path is resolved from this cell, so replacing ViewModelBase or its
                // ColumnsTemplate updates every field's search word.
                templated.SetBinding(ListItemTemplates.FieldListTemplate.SearchingWordProperty, new Binding($"{nameof(ViewModelBase)}.{nameof(ViewModelBase.ColumnsTemplate)}.{nameof(ViewModelBase.ColumnsTemplate.SearchingWord)}", source: this));

                return templated;
            });

            InitializeComponent();
        }

        private void ResVM_ItemRefreshed(object sender, EventArgs e)
        {
            // Clearing then restoring the context forces each child's bindings to re-evaluate,
            // since reassigning the same object would not register as a change.
            foreach (View view in gridTemplated.Children)
            {
                object bindingContext = view.BindingContext;
                view.BindingContext = null;
                view.BindingContext = bindingContext;
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {

            base.OnPropertyChanged(propertyName);
            // Subscribes on the first ReserveItemViewModel and moves only when a different
            // instance is assigned; a null or other context keeps the current subscription.
            if (propertyName == BindingContextProperty.PropertyName
                && BindingContext is ReserveItemViewModel resVM
                && (!_contextChanged || !ReferenceEquals(resVM, _resVM)))
            {
                // Unsubscribing the previous instance keeps a reused cell from refreshing for an
                // item it no longer shows.
                if (_contextChanged)
                    _resVM.ItemRefreshed -= ResVM_ItemRefreshed;

                _contextChanged = true;
                _resVM = resVM;

                _resVM.ItemRefreshed += ResVM_ItemRefreshed;
            }
        }

    }
}
