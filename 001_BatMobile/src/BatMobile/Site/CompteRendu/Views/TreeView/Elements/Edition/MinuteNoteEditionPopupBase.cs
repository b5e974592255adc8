/*
 * Base popup for editing a minute note; its constructor makes the given note edition view model
 * the popup's binding context.
 */
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	public abstract class MinuteNoteEditionPopupBase : MinuteElementEditionPopupBase
	{
		public MinuteNoteEditionPopupBase(MinuteNoteEditionViewModelBase vm)
		{
			BindingContext = vm;
		}
    }
}
