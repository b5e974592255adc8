/*
 * Code-behind for a compiled XAML page that takes its synchronization history view model by
 * constructor and passes it to the shared page base.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.Synchronization.SynchronizationHistory;
using Xamarin.Forms.Xaml;

namespace BatMobile.SynchronizationHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationHistoryPage : PageSkeleton
    {
        public SynchronizationHistoryPage(SynchronizationHistoryViewModel synchronizationHistoryViewModel) : base(synchronizationHistoryViewModel, false, false)
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
