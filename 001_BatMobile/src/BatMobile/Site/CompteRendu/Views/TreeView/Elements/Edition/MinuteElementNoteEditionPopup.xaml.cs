using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	/// <summary>
	/// Edition popup of a note: the embedded editor, the note's dates, reminder and flags, and its
	/// options.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MinuteElementNoteEditionPopup : MinuteNoteEditionPopupBase
	{
		public MinuteElementNoteEditionPopup(MinuteElementNoteEditionViewModel vm) : base(vm)
		{
			InitializeComponent();

			// The view model can run scripts in the embedded editor only through this delegate.
			vm.EvaluateJavascript = async script => await webView.EvaluateJavaScriptAsync(script);
		}

		public override async Task LoadEditorAsync()
		{
			await LoadEditorAsync(webView);
		}
	}
}
