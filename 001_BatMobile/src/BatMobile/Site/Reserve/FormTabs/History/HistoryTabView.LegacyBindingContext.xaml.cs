/*
 * Code-behind for a history tab that turns whatever arrives as its binding context into a
 * TempViewTab and builds its history row template in code. When the context changes, the handler
 * moves the scroll-down subscription from the old tab's ItemsSource to the new one, so every
 * collection change scrolls the CollectionView to the bottom. The handler is attached in the
 * constructor before InitializeComponent runs. Template styles are looked up in this view's
 * resources first, then in the application's.
 */
using BatMobile.SDK.Loc;
using BatMobile.SDK.Loc.Extentions;
using BatMobile.SDK.RemoteData.Proxies;
using BatMobile.Session;
using SAG.Forms.Core.Empty;
using SAG.Forms.Core.Extensions;
using SAG.Forms.Core.Navigation;
using SolbeRia.PCL.SDK.Enums;
using SolbeRia.PCL.SDK.Extensions;
using SolbeRia.XForms.SDK;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HistoryTabView : ContentView
	{
		public HistoryTabView()
		{
			#region Binding Contexts Declaration

			BindingContextAdded += OnBindingContextChange;

			#endregion

			this.InitializeComponent();
		}

		#region IBindingContextAware Implementation

		private void OnBindingContextChange<TOldContext, TNewContext>(TOldContext oldContext, TNewContext newContext)
		{
			// Unsubscribing from the old tab keeps at most one live subscription per tab.
			switch (oldContext)
			{
				case TempViewTab tempViewTab:
					{
						tempViewTab.ItemsSource.CollectionChanged -= ForceScrollDown;
						break;
					}
			}

			switch (newContext)
			{
				case TempViewTab tempViewTab:
					{
						tempViewTab.ItemsSource.CollectionChanged += ForceScrollDown;
					}
					break;
				// A raw proxy is replaced by a TempViewTab over the same History list, and the
				// CollectionView is pointed at that list directly.
				case HistoryTabDataProxy data:
					{
						BindingContext = new TempViewTab(data.History);
						CollectionView.ItemsSource = data.History;
						break;
					}
				// Any other context, null included, becomes a tab over an empty list.
				default:
					BindingContext = new TempViewTab(new List<ApprovalHistoryElementViewModel>());
					break;
			}
		}

		#endregion

		#region Item Templates

		private DataTemplate CreateHistoryElementTemplate()
		{
			return new DataTemplate(() =>
			{
				// The first column is fixed at 50 units for the avatar and timeline; the second
				// takes the remaining width.
				var grid = new Grid { ColumnSpacing = 10 };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				grid.ColumnDefinitions.Add(new ColumnDefinition());

				var avatarFrame = new AvatarFrame();
				avatarFrame.SetBinding(AvatarFrame.AvatarPathProperty, "Avatar");
				avatarFrame.SetBinding(AvatarFrame.IsLoadingProperty, "IsAvatarLoading");
				avatarFrame.SetBinding(AvatarFrame.PlaceholderProperty, "Initiales");

				var timeLinePortion = new ContentView
				{
					Style = (Style)GetStaticResource("timeLinePortion")
				};

				var avatarColumn = new StackLayout
				{
					Spacing = 5,
					Children = { avatarFrame, timeLinePortion }
				};
				Grid.SetColumn(avatarColumn, 0);
				grid.Children.Add(avatarColumn);

				var dateIndicator = new Label
				{
					Style = (Style)GetStaticResource("dateIndicator")
				};
				dateIndicator.SetBinding(Label.TextProperty, "DateIndicator");

				var userNameSpan = new Span
				{
					Style = (Style)GetStaticResource("userName")
				};
				userNameSpan.SetBinding(Span.TextProperty, "FullName");

				var titleSpan = new Span();
				// The leading space in the format separates the title from the name, e.g.
				// "FullName" then " Intitule" on one formatted line.
				titleSpan.SetBinding(Span.TextProperty, new Binding("Intitule", stringFormat: " {0}"));

				var elementTitle = new Label
				{
					LineHeight = 1.2,
					Style = (Style)GetStaticResource("elemTitle"),
					Margin = (Thickness)GetStaticResource("lastElementMargin"),
					FormattedText = new FormattedString
					{
						Spans = { userNameSpan, titleSpan }
					}
				};

				var contentColumn = new StackLayout
				{
					Spacing = 0,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Children = { dateIndicator, elementTitle }
				};
				Grid.SetColumn(contentColumn, 1);
				grid.Children.Add(contentColumn);

				return grid;
			});
		}

		/// <summary>
		/// The local dictionary wins; the application-level indexer throws if the key exists in
		/// neither.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			return Application.Current.Resources[key];
		}

		#endregion

		#region Private Methods

		private void OnEmptyViewClicked(RelativeLayout relativeLayout)
		{
			// Only users with an admin group are not sent to NoRulesForModulePage; a missing user
			// or group counts as non-admin.
			if (UserSession.CurrentUser?.Groupe is null || !(UserSession.CurrentUser?.Groupe).IsAdmin())
			{
				App.NavigationService.PushModalAsync<NoRulesForModulePage>();
			}
		}

		/// <summary>
		/// Sender and change kind are ignored, so adds, removes and resets all scroll down.
		/// </summary>
		private void ForceScrollDown(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
		{
			CollectionView.ForceScrollDown();
		}

		#endregion
	}
}
