/*
 * Picked media is either an image or a video.
 */
namespace BatMobile.SDK.Picker
{
    public enum MediaFileType
    {
        Image,
        Video
    }
}
