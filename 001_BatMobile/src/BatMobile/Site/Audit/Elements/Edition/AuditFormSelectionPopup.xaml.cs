/*
 * Code-behind for a popup where the user picks an audit form by moving down the levels of a
 * selection view model. Tapping a form item asks the view model to validate it. Tapping any other
 * item adds it to the selected-item list and navigates deeper. Appearing starts navigation, and
 * the breadcrumb row scrolls to its end when a child is added and after the appearing animation.
 */
using BatMobile.Site.Audit.FormTemplates.Selection;
using Rg.Plugins.Popup.Animations;
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace BatMobile.Site.Audit.Elements.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditFormSelectionPopup
    {
        public AuditFormSelectionViewModel AuditFormSelectionVM => this.BindingContext as AuditFormSelectionViewModel;
        public ObservableCollection<SDK.Controls.Wizard.WizardStep> WizardStepsList { get; set; }
        public AuditFormSelectionPopup(AuditFormSelectionViewModel selectionViewModel)
        {
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against the view model when they load.
            this.BindingContext = selectionViewModel;
            this.InitializeComponent();
        }

        void Cancel(object sender, EventArgs e)
        {
            this.AuditFormSelectionVM.Cancel();
        }

        async Task NavigateToNextLevelAsync(bool needToNavigateToNextLevel = false)
        {
            await this.AuditFormSelectionVM.NavigateToNextLevelAsync(needToNavigateToNextLevel);
            // After the first call, the view model is asked again with false as long as it reports
            // that it is still navigating.
            while(!this.AuditFormSelectionVM.IsNotNavigating)
            {
                await this.AuditFormSelectionVM.NavigateToNextLevelAsync(false);
            }
            
        }

        async void ExtendedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is read from the list's SelectedItem, not from the event args.
            if (sender is SDK.Controls.ExtendedListView extListView && extListView.SelectedItem is AuditFormTemplateItemViewModelBase formTemplateItem)
            {
                if (formTemplateItem.ItemType == SelectionItemType.Form)
                {
                    await this.AuditFormSelectionVM.ValidateChoiceAsync(formTemplateItem);
                }
                else
                {
                    this.AuditFormSelectionVM.SelectedItemList.Add(formTemplateItem);
                    await NavigateToNextLevelAsync(true);
                }
            }      
        }

        private async void stackLayoutParent_ChildAdded(object sender, ElementEventArgs e)
        {
            await this.ScrollBreadcrumbToEndAsync();
        }

        private async Task ScrollBreadcrumbToEndAsync()
        {
            // The scroll is skipped when either named XAML element is null.
            if (this.breadcrumbScroll != null
                && this.breadcrumbStack != null)
            {
                await this.breadcrumbScroll.ScrollToAsync(this.breadcrumbStack,
                                                          ScrollToPosition.End,
                                                          false);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The task is not awaited. Returning true consumes the back press, so the cancel call
            // handles closing.
            Task task = this.AuditFormSelectionVM.CancelSelectionAsync();
            return true;
        }

        protected override void OnAppearing()
        {
            // The navigation is not awaited, so base.OnAppearing runs without waiting for it.
            Task task = this.NavigateToNextLevelAsync();
            base.OnAppearing();
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();
            await this.ScrollBreadcrumbToEndAsync();
        }
    }
}
