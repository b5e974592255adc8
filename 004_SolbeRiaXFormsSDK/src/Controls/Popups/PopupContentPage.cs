using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Popups
{
	/// <summary>
	/// The framed body of a popup: its content, drawn by the popup style the app gives it.
	/// </summary>
	public class PopupContentPage : ContentView
	{
	}
}
