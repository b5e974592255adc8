/*
 * Ways an audit report can group its elements, from plan to localization.
 */
namespace BatMobile.Site.Audit.Elements.Options
{
	public enum Organization
	{
		Plan,
		Section,
		Form,
		FormGroup,
		Localization
	}
}
