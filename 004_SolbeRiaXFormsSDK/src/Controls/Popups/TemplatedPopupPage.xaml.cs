/*
 * A popup page that frames caller-supplied content with a title, subtitle, size, alignment and a
 * close action, all held in bindable properties. A new MainContent value is copied into the
 * element named mainContent. An ActionType change raises a change notification for the computed
 * ActionTypeRow. The close tap defers to a bound, executable CloseCommand and otherwise asks the
 * popup service to close this page. Background taps count only while no on-screen keyboard is
 * shown.
 */
using Rg.Plugins.Popup.Animations;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Services;

namespace SolbeRia.XForms.SDK.Controls.Popups
{
	/// <summary>
	/// Page générale d'un popup
	/// </summary>
	[ContentProperty(nameof(MainContent))]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TemplatedPopupPage : PopupPageBase
	{
		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty PopupWidthProperty = BindableProperty.Create(nameof(PopupWidth), typeof(double), typeof(TemplatedPopupPage), -1.0, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty PopupHeightProperty = BindableProperty.Create(nameof(PopupHeight), typeof(double), typeof(TemplatedPopupPage), -1.0, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty PopupTitleProperty = BindableProperty.Create(nameof(PopupTitle), typeof(string), typeof(TemplatedPopupPage), string.Empty, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty PopupSubtitleProperty = BindableProperty.Create(nameof(PopupSubtitle), typeof(string), typeof(TemplatedPopupPage), string.Empty, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty ActionTypeProperty = BindableProperty.Create(nameof(ActionType), typeof(TemplatedPopupActionType), typeof(TemplatedPopupPage), TemplatedPopupActionType.Close, BindingMode.TwoWay, propertyChanged: ActionTypeChanged);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(TemplatedPopupPage), LayoutOptions.Center, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(TemplatedPopupPage), LayoutOptions.Center, BindingMode.TwoWay);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(TemplatedPopupPage), null);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(TemplatedPopupPage), null, BindingMode.TwoWay, propertyChanged: MainContentChanged);

		/// <summary>
		/// Bindable propertu
		/// </summary>
		public static readonly BindableProperty PopupTitleMarginProperty = BindableProperty.Create(nameof(PopupTitleMargin), typeof(Thickness), typeof(TemplatedPopupPage), new Thickness(20, 0, 20, 10), BindingMode.TwoWay);

		/// <summary>
		/// Defaults to 20 left, 0 top, 20 right and 10 bottom, from the Thickness(left, top, right,
		/// bottom) order used in the property declaration.
		/// </summary>
		public Thickness PopupTitleMargin
		{
			get => (Thickness)GetValue(PopupTitleMarginProperty);
			set => SetValue(PopupTitleMarginProperty, value);
		}

		/// <summary>
		/// Declared on this page with its own bindable property, defaulting to
		/// LayoutOptions.Center.
		/// </summary>
		public LayoutOptions VerticalOptions
		{
			get => (LayoutOptions)GetValue(VerticalOptionsProperty);
			set => SetValue(VerticalOptionsProperty, value);
		}

		public LayoutOptions HorizontalOptions
		{
			get => (LayoutOptions)GetValue(HorizontalOptionsProperty);
			set => SetValue(HorizontalOptionsProperty, value);
		}

		public TemplatedPopupActionType ActionType
		{
			get => (TemplatedPopupActionType)GetValue(ActionTypeProperty);
			set => SetValue(ActionTypeProperty, value);
		}

		public string PopupTitle
		{
			get => (string)GetValue(PopupTitleProperty);
			set => SetValue(PopupTitleProperty, value);
		}

		public string PopupSubtitle
		{
			get => (string)GetValue(PopupSubtitleProperty);
			set => SetValue(PopupSubtitleProperty, value);
		}

		/// <summary>
		/// Starts at -1.0, like PopupHeight, until a caller sets it.
		/// </summary>
		public double PopupWidth
		{
			get => (double)GetValue(PopupWidthProperty);
			set => SetValue(PopupWidthProperty, value);
		}

		public double PopupHeight
		{
			get => (double)GetValue(PopupHeightProperty);
			set => SetValue(PopupHeightProperty, value);
		}

		/// <summary>
		/// No binding mode is given, so it uses the BindableProperty default; CloseButton_Tapped
		/// runs it with a null parameter.
		/// </summary>
		public ICommand CloseCommand
		{
			get => (ICommand)GetValue(CloseCommandProperty);
			set => SetValue(CloseCommandProperty, value);
		}

		/// <summary>
		/// The ContentProperty attribute names this property, so child markup placed inside the
		/// page lands here; every change goes through MainContentChanged.
		/// </summary>
		public View MainContent
		{
			get => (View)GetValue(MainContentProperty);
			set => SetValue(MainContentProperty, value);
		}

		/// <summary>
		/// Taille de la ligne du haut selon qu'on affiche une action ou non
		/// </summary>
		public GridLength ActionTypeRow
		{
			get
			{
				// None yields a zero-height row and every other value yields 10, so an action row
				// only takes space when an action is shown.
				if (ActionType == TemplatedPopupActionType.None)
					return new GridLength(0);
				else
					return new GridLength(10);
			}
		}

		/// <summary>
		/// Page générale d'un popup
		/// </summary>
		public TemplatedPopupPage()
		{
			// Creates the named mainContent element that MainContentChanged writes into.
			InitializeComponent();
		}

		private static void MainContentChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// The pattern check skips the copy when the callback fires for any other
			// BindableObject.
			if (bindable is TemplatedPopupPage p)
			{
				// Reads the current property value rather than newValue; a null MainContent
				// empties the host element.
				p.mainContent.Content = p.MainContent;
			}
		}

		private static void ActionTypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is TemplatedPopupPage p)
			{
				// ActionTypeRow is computed and has no bindable property, so listeners only see
				// its new height through this explicit notification.
				p.OnPropertyChanged(nameof(ActionTypeRow));
			}
		}


		/// <summary>
		/// When a command is bound but CanExecute(null) returns false, closing falls through to the
		/// popup service, so the popup still closes.
		/// </summary>
		private async void CloseButton_Tapped(object sender, EventArgs e)
		{
			// A bound command takes over closing; without one the popup closes itself.
			if (CloseCommand != null && CloseCommand.CanExecute(null))
				CloseCommand.Execute(null);
			else
				await ServicesManager.DisplayPopupService.ClosePopupAsync(this);
		}

		protected override bool OnBackgroundClicked()
		{
			// While the keyboard is shown this returns false without calling the base method;
			// otherwise the base result decides.
			return !DependencyService.Get<IKeyboardService>().IsKeyboardCurrentlyShown() && base.OnBackgroundClicked();
		}
	}
}
