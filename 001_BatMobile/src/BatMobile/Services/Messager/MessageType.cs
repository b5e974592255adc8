/*
 * Tells a plain message apart from one asking for confirmation.
 */
namespace BatMobile.Services.Messager
{
    public enum MessageType
    {
	    Message,
        Confirmation,
    }
}
