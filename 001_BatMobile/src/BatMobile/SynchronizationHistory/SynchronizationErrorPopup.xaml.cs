/*
 * Builds a popup whose XAML bindings read from the synchronization history item view model passed
 * to its constructor.
 */
using System.Runtime.CompilerServices;
using BatMobile.Synchronization.SynchronizationHistory;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SynchronizationHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationErrorPopup
    {
        public SynchronizationErrorPopup(SynchronizationHistoryItemViewModel synchronizationHistoryItemViewModel)
        {
            // Assigned before InitializeComponent so the bindings it creates already have this
            // item as their source.
            BindingContext = synchronizationHistoryItemViewModel;

            InitializeComponent();
        }
    }
}
