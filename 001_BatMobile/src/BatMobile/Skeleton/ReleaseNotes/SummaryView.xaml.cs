/*
 * Passes swipe events from its scroll view on through its own SwipeChanged event and, on the first
 * scroll while the bound ReleaseSummaryViewModel has VideoVisible set, jumps back to the top once;
 * Dispose drops the animation references and the content.
 */
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Carousel;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.Skeleton.ReleaseNotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SummaryView : DisposableView
	{
		/// <summary>
		/// Cleared after that one reset, so later scrolls keep their position.
		/// </summary>
		bool _isFirstShow = true;

		public SummaryView()
		{
			InitializeComponent();
		}

		void ScrollView_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
		{
			var vm = BindingContext as ReleaseSummaryViewModel;
			if (vm != null)
			{
				if (_isFirstShow && vm.VideoVisible)
				{
					this.scrollView.ScrollToAsync(0, 0, false);
					_isFirstShow = false;
				}
			}
		}

		void scrollView_SwipeChanged(object sender, SwipeEventArgs e)
		{
			SwipeChanged?.Invoke(sender, e);
		}

		public event System.EventHandler<SwipeEventArgs> SwipeChanged;

		public override void Dispose()
		{
			swipeAnimation = null;
			animationView = null;
			Content = null;
		}
	}
}
