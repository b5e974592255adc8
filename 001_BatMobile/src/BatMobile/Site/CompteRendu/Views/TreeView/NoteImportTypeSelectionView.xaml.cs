using BatMobile.SDK.Controls;
using SolbeRia.XForms;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
	/// <summary>
	/// Control for importing notes into the compte rendu.
	/// <para>Shows a list of possible import types in a box. The user can then select one.</para>
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoteImportTypeSelectionView : ContentView
	{
		/// <summary>
		/// Initialize a new instance of <see cref="NoteImportTypeSelectionView"></see> class.
		/// </summary>
		public NoteImportTypeSelectionView()
		{
			// The XAML binds InputTransparent to the negation of Show. With the default of false,
			// the hidden overlay lets touches through to the page below.
			this.InitializeComponent();
		}

		/// <summary>
		/// A value indicating whether the selector is visible or not. Can be used as a binding, it is also updated automatically if the user taps around.
		/// </summary>
		public static readonly BindableProperty ShowProperty = BindableProperty.Create(nameof(Show), typeof(bool), typeof(NoteImportTypeSelectionView), false, BindingMode.TwoWay);

		/// <summary>
		/// A property storing the title of the content. It can be bound to a bindable property.
		/// </summary>
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NoteImportTypeSelectionView), string.Empty, BindingMode.OneWay);

		/// <summary>
		/// A property storing the subtitle of the content. It can be bound to a bindable property.
		/// </summary>
		public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(NoteImportTypeSelectionView), string.Empty, BindingMode.OneWay);

		/// <inheritdoc cref="ShowProperty"></inheritdoc>
		public bool Show

		{
			get => (bool)this.GetValue(ShowProperty);

			// Callers may set this directly or through a binding. Either way, the fade behaviors
			// in the template react to the change.
			set => this.SetValue(ShowProperty, value);
		}

		/// <inheritdoc cref="TitleProperty"></inheritdoc>
		public string Title

		{
			// This is empty by default and is never null unless a caller sets it to null.
			get => (string)this.GetValue(TitleProperty);

			set => this.SetValue(TitleProperty, value);
		}

		/// <inheritdoc cref="SubtitleProperty"></inheritdoc>
		public string Subtitle

		{
			get => (string)this.GetValue(SubtitleProperty);

			set => this.SetValue(SubtitleProperty, value);
		}

		private void OnBackgroundTapped(object sender, PointEventArgs e)
		{
			// Setting Show to false also pushes false back to the bound source, because
			// ShowProperty is TwoWay. In the XAML, Show drives the fade of both the backdrop and
			// the card, and turns InputTransparent back on so taps pass through again.
			this.Show = false;
		}
	}
}
