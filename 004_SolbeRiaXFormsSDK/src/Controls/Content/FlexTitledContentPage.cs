/*
 * Wraps any content in a template that stacks a title label above it.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Content
{
	/// <summary>
	/// Content under its title.
	/// </summary>
	public class FlexTitledContentPage : ContentView
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FlexTitledContentPage), null);

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public FlexTitledContentPage()
		{
			// The template is built in the constructor, so a ControlTemplate set later in XAML or
			// code replaces it and drops the title.
			ControlTemplate = new ControlTemplate(() =>
			{
				var title = new Label();
				// Binds to the templated parent, so the label follows changes to this view's
				// Title.
				title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: RelativeBindingSource.TemplatedParent));
				return new StackLayout { Children = { title, new ContentPresenter() } };
			});
		}
	}
}
