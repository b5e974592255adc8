/*
 * Two kinds of message label: plain text or a link.
 */
namespace BatMobile.Services.Messager
{
	public enum MessageLabelType
	{
		Text,
		Link
	}
}
