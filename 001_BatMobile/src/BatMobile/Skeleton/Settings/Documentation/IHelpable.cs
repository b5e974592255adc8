/*
 * An item that offers help through the web URL of a video.
 */
using SolbeRia.XForms.SDK.Resources;

namespace BatMobile.Skeleton.Settings.Documentation
{
	public interface IHelpable
	{
		string WebVideoUrl { get; }
	}
}
