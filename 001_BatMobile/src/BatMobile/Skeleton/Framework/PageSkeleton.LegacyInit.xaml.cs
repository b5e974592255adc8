/*
 * Hosts a view model's content inside a shared page frame. Init reads the view model's current
 * context to set the title, subtitle, header, back visibility and hosted content, then takes one
 * of two paths. For an html context it shows the hybrid web view, hooks its events so the model's
 * HTML is loaded once the page HTML is ready, and returns early. Otherwise it builds the
 * learn-more toolbar item, shows or hides the search box and its toolbar item, and clears the busy
 * overlay unless the context asks to keep waiting. Lifecycle overrides pass appearing,
 * disappearing and parent changes to the bound IPageSkeletonViewModel, which is cached lazily and
 * reset whenever the binding context changes.
 */
using BatMobile.Services;
using Humanizer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSkeleton : ContentPage, IPageSkeleton
    {
        private IPageSkeletonViewModel _Model;
        private SkeletonToolBarItem learnMoreBarItem;

        public PageSkeleton()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Clears the cached model so the next read of Model casts the new BindingContext
            // instead of returning the previous view model.
            _Model = null;
        }

        /// <summary>
        /// Called from the html path of Init; the OnHtmlLoaded subscription is what pushes the view
        /// model's HTML into the web view.
        /// </summary>
        private void HookHybridWebViewEvents()
        {
            this.Base_HybridWebView.OnMessageReceived += HybridWebView_OnMessageReceived;
            this.Base_HybridWebView.OnHtmlLoaded += Base_MyHybridWebView_OnMessageReceived;
        }

        /// <summary>
        /// Reads the _Model field directly, so it uses whatever Model last cached, and it loads the
        /// HTML only when the model returns a non-null string.
        /// </summary>
        private void Base_MyHybridWebView_OnMessageReceived()
        {
            var result = _Model.HtmlContent();
            if (result != null)
            {
                this.Base_HybridWebView.LoadHtml(result);
            }
        }

        private void HybridWebView_OnMessageReceived(string obj)
        {
        }

        public IPageSkeletonViewModel Model
        {
            get
            {
                // If BindingContext is not an IPageSkeletonViewModel this returns null and nothing
                // is cached, so the cast is tried again on the next read.
                if (_Model == null) _Model = BindingContext as IPageSkeletonViewModel;
                return _Model;
            }
        }

        public View PageContent { get => ContentHolder.Content; set => ContentHolder.Content = value; }

        protected override void OnAppearing()
        {
            // Pages without a skeleton view model skip the notification but still run the base
            // handler.
            if (Model != null)
            {
                Model.ViewIsAppearing();
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (Model != null)
            {
                Model.ViewIsDisappearing();
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Being async void, the awaited calls finish after OnParentSet has returned, so
        /// Xamarin.Forms does not wait for IsPushingAsync or IsPoppingAsync.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // A non-null Parent means the page has been attached to navigation and null means it
            // has been removed; both branches read BindingContext directly rather than the cached
            // Model.
            if (Parent != null)
            {
                var vm = (this.BindingContext as IPageSkeletonViewModel);
                if (vm != null)
                {
                    await vm.IsPushingAsync();
                }
            }
            else
            {
                var vm = (this.BindingContext as IPageSkeletonViewModel);
                if (vm != null)
                {
                    await vm.IsPoppingAsync();
                }
            }
        }

        //Préparation d'un objet contenant la ToolBarItem "En savoir plus" + images pour les différents états + recherche du drawable en fonction des modèles outdoor / indoor
        private SkeletonToolBarItem learnMoreInfoBarItem
        {
            get
            {
                // Reuses learnMoreBarItem once Init has set it; otherwise a new item is built on
                // each read and not stored. The second argument is empty on Indoor devices and a
                // fixed string on other models, and any returned item is forced to the right
                // position.
                var learnMore = learnMoreBarItem ?? new SkeletonToolBarItem(Wording.Software.learnMoreInfo,
                     (BatMobile.Application.DeviceModelManager.Current == BatMobile.Application.DeviceModelType.Indoor ? string.Empty : "さ"),
                    "research.svg", "researchGreen.svg", new Xamarin.Forms.Color(23f, 74, 76));
                learnMore.PreferedPosition = PreferedPosition.Right;
                return learnMore;
            }
        }

        public async System.Threading.Tasks.Task Init(BatMobile.Skeleton.ViewModel.AViewModel viewmodel, Xamarin.Forms.View content)
        {
            // Starts from an empty toolbar so that items from an earlier Init are not duplicated;
            // the learn-more and search items are added again below.
            this.ToolbarItems.Clear();

            HideHeader(viewmodel.current_context.IsHeaderVisible);

            Title = viewmodel.current_context.Title;
            Subtitle = viewmodel.current_context.Subtitle;

            // With physical navigation the context's BackVisible decides, otherwise the view
            // model's own BackVisible does; for example PhysicalNavigation true with context
            // BackVisible false gives HideBack true.
            HideBack = viewmodel.current_context.PhysicalNavigation ? !viewmodel.current_context.BackVisible : !viewmodel.BackVisible;

            PageContent = content;

            base_Title.FontSize = viewmodel.TitleFontSize;

            base_Title.HeightRequest = 30;

            // On the html path the learn-more item is added only when the context has a help URL,
            // whereas the non-html path adds it unconditionally further down.
            if (!string.IsNullOrEmpty(viewmodel.current_context.WebVideoHelp) && viewmodel.current_context.Type?.ToLower() == "html")
            {
                learnMoreBarItem = this.learnMoreInfoBarItem;
                this.ToolbarItems.Add(learnMoreBarItem);
            }

            BaseContainerShadow.IsVisible = viewmodel.current_context.Type?.ToLower() != "html";

            if (viewmodel.current_context.Type?.ToLower() == "html")
            {
                Base_Title.IsVisible = true;
                Base_HybridWebView.Uri = Uri.EscapeUriString(BatMobile.Application.ApplicationService.Instance.iPageHtmlFile);
                HookHybridWebViewEvents();

                // When a help URL exists this returns the item assigned just above, which is
                // already in the toolbar; without one it returns a fresh item that is configured
                // but not added.
                var item = this.learnMoreInfoBarItem;
                item.Url = viewmodel.current_context.WebVideoHelp;
                item.Text = Wording.Software.learnMoreInfo;
                AddLearnMoreEvent(item);

                IsBusy = false;

                // The search box, bookmarks state and WaitingComponentDisplay check below do not
                // apply to html pages, and busy is cleared here in every html case.
                return;
            }

            //learnmore context
            var currentContext = Cache.CacheService.Instance.GetCurrentContext();
            // A cached context with an icon URL gets its own item whose image names are that URL
            // with every slash removed plus a suffix; for example "a/b" gives "ab_outdoor.svg" and
            // "ab_indoor.svg". This item is built without the colour argument used by the default
            // item.
            if (!string.IsNullOrEmpty(currentContext?.IconURl))
            {
                var httpAdr = currentContext.IconURl;
                learnMoreBarItem = new SkeletonToolBarItem(Wording.Software.learnMoreInfo,
                     (BatMobile.Application.DeviceModelManager.Current == BatMobile.Application.DeviceModelType.Indoor ? string.Empty : "さ"),
                    httpAdr.Replace(@"/", string.Empty) + "_outdoor.svg", httpAdr.Replace(@"/", string.Empty) + "_indoor.svg");
                learnMoreBarItem.PreferedPosition = PreferedPosition.Right;
            }
            else
            {
                learnMoreBarItem = this.learnMoreInfoBarItem;
            }

            // The URL comes from the view model's context even when the icon came from the cached
            // context.
            learnMoreBarItem.Url = viewmodel.current_context.WebVideoHelp;
            learnMoreBarItem.Text = Wording.Software.learnMoreInfo;
            AddLearnMoreEvent(learnMoreBarItem);

            this.ToolbarItems.Add(learnMoreBarItem);

            // Fetched once so that the same instance is tested with Contains, inserted and
            // removed.
            var searchbarItem = this.SKeletonSearchBox.SearchBarItem;

            if (viewmodel.current_context.SearchListItems != null)
            {
                this.LayoutRoot.SetRowHeight(this.SearchGrid, SkeletonSearchBox.SearchBoxHeight);
                SKeletonSearchBox.IsVisible = true;
                SearchVM?.SearchAbleAction(viewmodel.current_context.SearchListItems);

                if (!ToolbarItems.Contains(searchbarItem))
                {
                    // Index 1 puts the search item right after the learn-more item, because the
                    // toolbar was cleared at the start and holds only that item at this point.
                    ToolbarItems.Insert(1, searchbarItem);
                }

                // Tapping the search item scrolls to the top without awaiting it, reopens the
                // search row and, on tablets or in the dark theme, recolours the shadow container
                // with the WhiteAlert resource.
                searchbarItem.ClickParamTask = (s, p) =>
                {
                    ScrollViewMainContent.ScrollToAsync(0, 0, true);
                    SKeletonSearchBox.IsVisible = true;
                    this.LayoutRoot.SetRowHeight(this.SearchGrid, SkeletonSearchBox.SearchBoxHeight);
                    if (Device.Idiom == TargetIdiom.Tablet || Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
                    {
                        BaseContainerShadow.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["WhiteAlert"];
                    }

                    return Task.CompletedTask;
                };
            }
            else
            {
                // Without a search list the row collapses to zero height and the item is dropped;
                // removing an item that is not in the toolbar does nothing.
                this.LayoutRoot.SetRowHeight(this.SearchGrid, 0);
                SKeletonSearchBox.IsVisible = false;
                this.ToolbarItems.Remove(searchbarItem);
            }

            // State is false on iOS and true on every other platform.
            this.AddBookmarksList.State = !(Device.RuntimePlatform == Device.iOS);

            // When WaitingComponentDisplay is true the loading overlay stays up after Init
            // returns.
            if (viewmodel.current_context.WaitingComponentDisplay == false)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The argument sets only the header's visibility. The rows are chosen from the viewmodel
        /// field, which Init does not assign, so that field must be set through Viewmodel
        /// beforehand; ButtonsGrid collapses in both branches.
        /// </summary>
        private void HideHeader(bool visibility)
        {
            this.HeaderContainer.IsVisible = visibility;

            if (viewmodel.current_context.SearchListItems != null)
            {
                this.LayoutRoot.SetRowSpacing(this.TopMargin, 10);
                this.LayoutRoot.SetRowHeight(this.ButtonsGrid, 0);

                this.LayoutRoot.SetRowHeight(this.SearchGrid, SkeletonSearchBox.SearchBoxHeight);
            }
            else
            {
                this.LayoutRoot.SetRowHeight(this.ButtonsGrid, 0);
            }
        }

        ViewModel.AViewModel viewmodel;
        private BatMobile.SDK.Search.SearchViewModel _SearchVM;
        public bool IsHardLoading { set => ScreenLoadingDarkenner.IsHardLoading = value; }
        public bool HideBack { set => TopBar.HideBack = value; }
        public BatMobile.SDK.Search.SearchViewModel SearchVM
        {
            get => _SearchVM;
            set
            {
                _SearchVM = value;
                // Keeps the search box's view model in step with this page's; Init calls SearchVM
                // through ?., so a null value skips that call.
                SKeletonSearchBox.SearchVM = value;
            }
        }

        public bool IsBusy { set => ScreenLoadingDarkenner.IsBusy = value; }
        public string Title { set => base_Title.Title = value; }
        public string Subtitle { set => base_Title.SubTitle = value; }
        /// <summary>
        /// The setter casts to AViewModel, so assigning an IViewModel of another type throws
        /// InvalidCastException.
        /// </summary>
        public ViewModel.IViewModel Viewmodel { get => viewmodel; set => viewmodel = (ViewModel.AViewModel)value; }

        private void BaseContainerShadow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Replaces any earlier click handler and returns the same item. A Url of "false", in any
        /// letter case, shows a not-available message; any other value, including null, asks for
        /// confirmation and opens the URL in the browser only if the user agrees.
        /// </summary>
        private SkeletonToolBarItem AddLearnMoreEvent(SkeletonToolBarItem learnMore)
        {
            learnMore.ClickParamTask = async (s, p) =>
            {
                if (learnMore.Url?.ToLower() == "false")
                {
                    await AppViewModel.Instance.MessageAsync(
                        string.Empty,
                        BatMobile.Wording.Software.learnMoreNotAvailableMessage,
                        BatMobile.Wording.Skeleton.yes);
                }
                else
                {
                    bool res = await AppViewModel.Instance.MessageAsync(
                        string.Empty,
                        BatMobile.Wording.Software.learnMoreConfirmationMessage,
                        BatMobile.Wording.Skeleton.yes,
                        BatMobile.Wording.Skeleton.cancel);

                    if (res)
                    {
                        await SolbeRia.XForms.SDK.Utils.Tools.OpenInBrowser(learnMore.Url);
                    }
                }
            };

            return learnMore;
        }
    }

}
