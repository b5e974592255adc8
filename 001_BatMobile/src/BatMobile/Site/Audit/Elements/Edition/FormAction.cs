
/*
 * Tells whether a form is used to create an item or edit one.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
	public enum FormAction
	{
		Creation,
		Edition
	}

}
