/*
 * Base view model for skeleton pages that turns navigation events into a load and unload cycle.
 * InitAsync creates a fresh cancellation source, sets IsLoading for the duration of the subclass's
 * LoadVMAsync and ignores cancellation, and clearing IsLoading fires OnLoaded. ReverseInitAsync
 * does the same for data handed back by a popped page, without touching IsLoading. IsPushingAsync
 * and IsPoppingAsync both cancel the page token and pending resource tasks, and popping also runs
 * UnloadAsync. The constructor wires up the back, help and search commands.
 */
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Settings.Documentation;
using SolbeRia.XForms.SDK.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Framework
{
    public abstract class PageSkeletonViewModelBase : SolbeRia.XForms.SDK.Utils.ObservableObject, IPageSkeletonViewModel, IHelpable
    {
        public abstract string NavigationId { get; }

        /// <summary>
        /// OnLoaded fires only on a true-to-false change, so setting false twice fires it once;
        /// both change notifications are raised even when the value is unchanged.
        /// </summary>
        public virtual bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                bool wasLoading = _isLoading;
                _isLoading = value;
                OnPropertyChanged("IsLoading");
                OnPropertyChanged("IsNotLoading");
                if (wasLoading != _isLoading && !_isLoading)
                {
                    OnLoaded();
                }
            }
        }

        private bool _isHardLoading;
        public bool IsHardLoading { get => _isHardLoading; set { _isHardLoading = value; OnPropertyChanged("IsHardLoading"); } }

        public bool IsNotLoading { get { return !IsLoading; } }

        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                _loadingMessage = value;
                OnPropertyChanged("LoadingMessage");
            }
        }

        public Xamarin.Forms.Color CustomColor
        {
            get
            {
                return _customColor;
            }
            set
            {
                _customColor = value;
                OnPropertyChanged("CustomColor");
            }
        }

        public bool IsSKeletonNavBarVisible
        {
            get
            {
                return _isSKeletonNavBarVisible;
            }
            protected set
            {
                _isSKeletonNavBarVisible = value;
                OnPropertyChanged("IsSKeletonNavBarVisible");
            }
        }

        public virtual bool IsBackButtonVisible
        {
            get => CanGoBack();
        }

        public virtual string Title { get; set; }

        public virtual string Subtitle { get; set; }

        public virtual string WebVideoUrl
        {
            get => null;
        }

        public SDK.Search.SearchViewModel SearchViewModel { get; set; }

        public MutexAsyncCommand ShowHelpCommand { get; set; }
        public MutexAsyncCommand GoBackCommand { get; set; }

        public PageSkeletonViewModelBase(bool useSkeletonNavigationBar = true)
        {
            // _isLoading starts false, so this is a false-to-true change and does not call
            // OnLoaded.
            IsLoading = true;
            IsSKeletonNavBarVisible = useSkeletonNavigationBar;

            // Needs an "AppColor" entry in the application resources; the dictionary indexer
            // throws KeyNotFoundException when the key is missing.
            CustomColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["AppColor"];

            // The back command's can-execute asks AppViewModel each time it is evaluated, through
            // the overridable CanGoBack.
            GoBackCommand = new MutexAsyncCommand(NavigateBackAsync, CanGoBack);
            SearchViewModel = new SDK.Search.SearchViewModel(ApplySearch);

            // Help is enabled only when WebVideoUrl is not blank; the base returns null, so the
            // command runs only in subclasses that override it.
            ShowHelpCommand = new MutexAsyncCommand(ShowWebVideoHelpAsync, () => !string.IsNullOrWhiteSpace(WebVideoUrl));
        }

        protected abstract Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default);
        protected virtual Task UnloadAsync() { return Task.FromResult(true); }

        protected virtual Task BeforeNavigateBackAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only a ReverseNavigationParameterBase with NotificationInfos shows a popup; any other
        /// value, including null, is ignored.
        /// </summary>
        protected virtual async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            if (returnedData is ReverseNavigationParameterBase rvpb)
            {
                if (rvpb.NotificationInfos != null)
                {
                    await BatMobile.SDK.Controls.Notification.NotificationPopup.LaunchNewNotificationAsync(rvpb.NotificationInfos.Text, rvpb.NotificationInfos.Mode, rvpb.NotificationInfos.Duration, null);
                }
            }
        }

        protected virtual void OnLoaded() { }

        /// <summary>
        /// A cancelled load ends quietly with IsLoading false, which still runs OnLoaded; other
        /// exceptions propagate after the finally block clears IsLoading.
        /// </summary>
        public async Task InitAsync(INavigationParameter initData = null)
        {
            _navigationToken = new CancellationTokenSource();

            IsLoading = true;
            try
            {
                await LoadVMAsync(initData, _navigationToken.Token);
            }
            catch (System.OperationCanceledException)
            { }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Unlike InitAsync, this neither toggles IsLoading nor catches cancellation.
        /// </summary>
        public async Task ReverseInitAsync(INavigationParameter returnedData)
        {
            _navigationToken = new CancellationTokenSource();

            await ReverseLoadVMAsync(returnedData, _navigationToken.Token);
        }

        protected void CancelNavigationToken()
        {
            // The source exists only after InitAsync or ReverseInitAsync; before that this throws
            // NullReferenceException.
            _navigationToken.Cancel(true);
        }

        /// <summary>
        /// Cancels both the shared resource service's tasks and this page's token; passing true
        /// makes the first exception from a registered callback propagate at once.
        /// </summary>
        protected virtual void OnNavigatingAway()
        {
            BatMobile.Services.ResourceBringerService.Instance.CancelCurrentTasks();
            _navigationToken.Cancel(true);
        }

        protected CancellationTokenSource _navigationToken;
        protected string _loadingMessage;
        protected bool _isLoading;

        protected Xamarin.Forms.Color _customColor;

        protected bool _isSKeletonNavBarVisible;

        protected async Task<bool> NavigateBackWithDataAsync(INavigationParameter returnedData = null)
        {
            // IsLoading goes true then false around BeforeNavigateBackAsync, so OnLoaded runs
            // before the navigation itself, and the result is whatever AppViewModel returns.
            IsLoading = true;

            await BeforeNavigateBackAsync();

            IsLoading = false;

            return await AppViewModel.Instance.NavigateBackAsync(returnedData);
        }

        public virtual bool CanGoBack() => AppViewModel.Instance.CanGoBack();
        public virtual void ViewIsDisappearing()
        {
        }
        public virtual void ViewIsAppearing()
        {
        }

        /// <summary>
        /// Pushing another page on top cancels this page's work but keeps it loaded, whereas
        /// popping also unloads it.
        /// </summary>
        public virtual Task IsPushingAsync()
        {
            OnNavigatingAway();
            return Task.FromResult(true);
        }

        public virtual async Task IsPoppingAsync()
        {
            OnNavigatingAway();
            await UnloadAsync();
        }

        public virtual async Task<bool> NavigateBackAsync()
        {
            return await NavigateBackWithDataAsync();
        }

        public virtual async Task NavigateBackPhysicallyAsync()
        {
            await NavigateBackAsync();
        }

        public virtual Task<bool> CheckCanNavigateAsync() => Task.FromResult(true);

        private async Task ShowWebVideoHelpAsync()
        {
            var cancelConfirmButtonText = Wording.Skeleton.yes;
            var ConfirmButtonText       = Wording.Skeleton.cancel;

            // The browser opens only when the dialog returns true and WebVideoUrl, read again
            // after the dialog, is non-empty.
            if (await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Business.openTutoConfirmation, cancelConfirmButtonText, ConfirmButtonText))
            {
                if (!string.IsNullOrEmpty(WebVideoUrl))
                {
                    await Tools.OpenInBrowser(WebVideoUrl);
                }
            }
        }

        /// <summary>
        /// Passed to the SearchViewModel in the constructor; the base ignores the search word and
        /// completes at once.
        /// </summary>
        public virtual Task ApplySearch(string searchingWord)
        {
            return Task.FromResult(true);
        }
    }

}
