using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Windows.Input;

namespace BatMobile.Site.Decoupage.View
{
	/// <summary>
	/// Manages navigation to the alternate view option of a lot list.
	/// </summary>
	public interface IListAltViewNavPresenter
    {
		/// <summary>
		/// Gets the icon which allows to access to the other view.
		/// </summary>
		string Icon { get; }

		/// <summary>
		/// Gets the type of font corresponding to the icon.
		/// </summary>
		FontAwesomeTypes FontType { get; }

		/// <summary>
		/// Gets command that allows you to switch to the alternate view.
		/// </summary>
		ICommand SwitchToAltViewCommand { get; }
	}
}
