/*
 * A Xamarin.Forms view that lets a parent supply a template selector for clipboard items through a
 * bindable property, and closes itself by clearing the bound view model's Show flag when its
 * background is tapped.
 */
using SolbeRia.XForms;
using SolbeRia.XForms.SDK;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteClipboardView : ContentView
	{
		public static readonly BindableProperty ClipboardItemsTemplateSelectorProperty = BindableProperty.Create(
			nameof(ClipboardItemsTemplateSelector),
			typeof(DataTemplateSelector),
			typeof(MinuteClipboardView));

		public DataTemplateSelector ClipboardItemsTemplateSelector
		{
			get => (DataTemplateSelector) GetValue(ClipboardItemsTemplateSelectorProperty);
			set => SetValue(ClipboardItemsTemplateSelectorProperty, value);
		}

		public MinuteClipboardView()
		{
			InitializeComponent();
		}

		private void OnClipBoardBackgroundTapped(object sender, PointEventArgs e)
		{
			// Any other binding context, including null, leaves the tap without effect.
			if (BindingContext is MinuteElementsClipboardViewModel viewModel)
				viewModel.Show = false;
		}
	}
}
