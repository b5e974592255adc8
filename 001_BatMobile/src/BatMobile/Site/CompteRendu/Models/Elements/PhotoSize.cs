/*
 * Three sizes for photos in a minute element: small, medium or large.
 */
namespace BatMobile.Site.CompteRendu.Models.Elements
{
	public enum PhotoSize
	{
		Small,
		Medium,
		Large
	}
}
