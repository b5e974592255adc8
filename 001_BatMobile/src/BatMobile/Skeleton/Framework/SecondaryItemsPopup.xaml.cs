/*
 * Shows a supplied collection of secondary toolbar items in a popup and closes itself through the
 * shared popup service, either from its close command or when a clicked item asks for it. The
 * constructor sets the item collection and the close command before InitializeComponent loads the
 * XAML.
 */
using System.Collections.ObjectModel;
using System.Linq;
using BatMobile.Services;
using Rg.Plugins.Popup.Animations;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondaryItemsPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Defaults to false and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty NeedBackButtonProperty =
            BindableProperty.Create(nameof(NeedBackButton), typeof(bool), typeof(SecondaryItemsPopup),
                default(bool), BindingMode.TwoWay, null, null);

        public bool NeedBackButton
        {
            get => (bool) GetValue(NeedBackButtonProperty);
            set => SetValue(NeedBackButtonProperty, value);
        }

        public ObservableCollection<SkeletonToolBarItem> ToolBarItemsSecondary { get; private set; }

        public SecondaryItemsPopup(ObservableCollection<SkeletonToolBarItem> toolBarItemsSecondary)
        {
            ToolBarItemsSecondary = toolBarItemsSecondary;
            // Closes this same popup instance, not whichever popup is on top.
            CloseCommand = new MutexAsyncCommand(async () => await DisplayPopupService.Instance.ClosePopupAsync(this));
            InitializeComponent();
        }

        /// <summary>
        /// Ignores clicks from senders that are not ContentButtons.
        /// </summary>
        public async void OnItemClicked(object o, System.EventArgs e)
        {
            if (o is SolbeRia.XForms.SDK.Controls.Buttons.ContentButton button)
            {
                // Matches by reference against the button's BindingContext; with no match,
                // FirstOrDefault yields null and the popup stays open.
                var correspondingItem = ToolBarItemsSecondary.FirstOrDefault(item =>
                    button.BindingContext == item);
                if (correspondingItem != null && correspondingItem.CloseParentWhenClicked)
                    await DisplayPopupService.Instance.ClosePopupAsync(this);
            }
        }
    }
}
