/*
 * Tells whether a selection item stands for a form group or a form.
 */
namespace BatMobile.Site.Audit.FormTemplates.Selection
{
	public enum SelectionItemType
	{
		Group,
		Form,
	}
}
