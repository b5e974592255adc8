/*
 * Keeps a synchronization progress popup's list scrolled to the work in progress. The constructor
 * binds the view model and subscribes weak-handler wrappers to its try-change event and to each
 * site's progression event. A new in-progress site is scrolled to the centre, and a new try jumps
 * back to the top. The unload handler detaches these handlers, and the back button cannot close
 * the popup.
 */
using System;
using System.Linq;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Synchronization.Progression
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchroProgressionPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Kept as a field so the unload handler can detach the same delegate that the constructor
        /// attached.
        /// </summary>
        private WeakEventHandler<EventArgs> _viewModelCurrentTryChangedHandler;

        private WeakEventHandler<EventArgs> _siteVMProgressionChangedHandler;

        public SynchroProgressionPopup(SynchroProgressionViewModel viewModel)
        {
            // Set before InitializeComponent so the bindings it builds inherit this view model.
            BindingContext = viewModel;
            _viewModelCurrentTryChangedHandler = new WeakEventHandler<EventArgs>(CurrentTryChanged);
            _siteVMProgressionChangedHandler = new WeakEventHandler<EventArgs>(ProgressionChanged);
            viewModel.CurrentTryChanged += _viewModelCurrentTryChangedHandler.Handler;
            
            // A single shared handler serves every site, since it never reads the sender.
            foreach (var item in viewModel.Sites)
            {
                item.ProgressionChanged += _siteVMProgressionChangedHandler.Handler;
            }

            InitializeComponent();
        }

        private void ProgressionChanged(object sender, EventArgs e)
        {
            if (BindingContext is SynchroProgressionViewModel vm)
            {
                // Targets the first site in progress, which need not be the sender; if none is in
                // progress, nothing scrolls.
                var itemInProgression = vm.Sites.FirstOrDefault(s => s.ProgressionState == SynchroItemProgressionState.InProgress);
                if (itemInProgression != null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The null check covers events that arrive before InitializeComponent has
                        // created collectionView.
                        collectionView?.ScrollTo(itemInProgression, position: ScrollToPosition.Center);
                    });
                }
            }
        }

        private void CurrentTryChanged(object sender, EventArgs e)
        {
            // Unlike ProgressionChanged, this runs on the raising thread and jumps without
            // animation to item 0 of group 0.
            collectionView?.ScrollTo(0, 0, ScrollToPosition.MakeVisible, false);
        }

        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            if (BindingContext is SynchroProgressionViewModel vm)
            {
                // Relies on BindingContext still holding the view model from construction.
                vm.CurrentTryChanged -= _viewModelCurrentTryChangedHandler.Handler;
                foreach (var item in vm.Sites)
                {
                    item.ProgressionChanged -= _siteVMProgressionChangedHandler.Handler;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Prevents popup from being dismissed when the back button is pressed
            return true;
        }
    }
}
