/*
 * Tracked source of an attachment: picker, camera, sketch or plan extract.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum AttachmentType
    {
        PictureFromPicker,
        PictureFromCamera,
        Sketch,
        PlanExtract,
    }
}
