/*
 * Declares private fields of the partial content view that hold its layouts, a frame and an image;
 * nothing here assigns them, so each stays null until set.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
		global::Xamarin.Forms.AbsoluteLayout contactsTabViewLayout;
		global::Xamarin.Forms.RelativeLayout backgroundLayout;
		global::Xamarin.Forms.Grid containerLayout;
		global::Xamarin.Forms.Frame contactSearchFrame;
		global::Xamarin.Forms.Grid contractSearchGrid;
		global::Xamarin.Forms.Image searchIcn;
		/// <summary>
		/// As a StackLayout, it places its children in a single line, vertically unless its
		/// orientation is changed.
		/// </summary>
		global::Xamarin.Forms.StackLayout proprietairesList;
    }
}
