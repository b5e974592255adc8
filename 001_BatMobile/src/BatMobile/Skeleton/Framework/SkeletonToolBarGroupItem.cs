/*
 * A toolbar item that, when run, opens a popup listing its child items instead of acting itself,
 * and does not close its parent. It watches its Items collection and each child's IsVisibleChanged
 * event, and recomputes its own enabled and visible state whenever children are added, removed or
 * change visibility. While its popup shows, the SecondaryItemsPopup that was on top before it is
 * dimmed. That popup is restored to full opacity when the new one disappears. Event handlers are
 * held through WeakEventHandler wrappers.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;
using Rg.Plugins.Popup.Pages;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Framework
{
    public class SkeletonToolBarGroupItem : SkeletonToolBarItem
    {
        private readonly WeakEventHandler<System.EventArgs> _secondaryItemPopupHandler;
        private readonly WeakEventHandler<System.EventArgs> _itemIsVisibleChangedHandler;
        private readonly WeakEventHandler<NotifyCollectionChangedEventArgs> _itemsCollectionChangedHandler;
        private SecondaryItemsPopup _groupPopup;

        public ObservableCollection<SkeletonToolBarItem> Items { get; set; }

        public SkeletonToolBarGroupItem()
        {
            _secondaryItemPopupHandler = new WeakEventHandler<System.EventArgs>(GroupPopup_Disappearing);
            _itemIsVisibleChangedHandler = new WeakEventHandler<System.EventArgs>(CommandCanExecuteChanged);
            _itemsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Items_CollectionChanged);

            Items = new ObservableCollection<SkeletonToolBarItem>();
            // Subscribing before any item is added means every child gets hooked, including the
            // first.
            Items.CollectionChanged += _itemsCollectionChangedHandler.Handler;

            Command = new MutexAsyncCommand(OpenGroupItemAsync);
            CloseParentWhenClicked = false;
        }


        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != e.NewItems)
            {
                foreach (SkeletonToolBarItem item in e.NewItems)
                {
                    // A child's visibility change is routed to the inherited
                    // CommandCanExecuteChanged.
                    item.IsVisibleChanged += _itemIsVisibleChangedHandler.Handler;

                }
            }

            if (null != e.OldItems)
            {
                foreach (SkeletonToolBarItem item in e.OldItems)
                {
                    item.IsVisibleChanged -= _itemIsVisibleChangedHandler.Handler;
                }
            }
            // This runs on every change, including a Reset, where NewItems and OldItems are null.
            UpdateDisablingProperties();
        }

        private async Task OpenGroupItemAsync()
        {
            // An empty group opens nothing.
            if (Items.Any())
            {
                // The top popup is looked up before the new one is pushed, so it is the earlier
                // popup that gets dimmed to 0.2.
                var lastPopup = DisplayPopupService.Instance.GetLastPopupOfType<SecondaryItemsPopup>();
                _groupPopup = new SecondaryItemsPopup(Items) { NeedBackButton = true };
                _groupPopup.Disappearing += _secondaryItemPopupHandler.Handler;

                if (lastPopup is SecondaryItemsPopup popup)
                    popup.Opacity = 0.2;
                await DisplayPopupService.Instance.PushPopupAsync(_groupPopup);
            }
        }

        private void GroupPopup_Disappearing(object sender, System.EventArgs e)
        {
            // After the group popup leaves, the top remaining SecondaryItemsPopup gets full
            // opacity back. The handler is then removed from the group popup.
            var lastPopup = DisplayPopupService.Instance.GetLastPopupOfType<SecondaryItemsPopup>();
            if (lastPopup is SecondaryItemsPopup popup)
                popup.Opacity = 1;
            _groupPopup.Disappearing -= _secondaryItemPopupHandler.Handler;
        }

        protected override void UpdateDisablingProperties()
        {
            // The group is enabled when at least one child's command can run with its parameter.
            // Children without a command count as unable to run, so an empty group is disabled.
            IsEnabled = Items.Any(sti => sti.Command?.CanExecute(sti.CommandParameter) ?? false);

            // The group is hidden only if HiddenWhenDisabled is set and no child can run.
            IsVisible = HiddenWhenDisabled ? IsEnabled : true;
        }
    }
}
