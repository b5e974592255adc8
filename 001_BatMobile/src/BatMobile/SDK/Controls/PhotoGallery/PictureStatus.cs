/*
 * Outcome of taking a photo; Canceled, CameraFault and SelectionFault are 0 to 2, and
 * PictureAvailable is set to 4.
 */
namespace BatMobile.SDK.Controls.PhotoGallery
{
    public enum PictureStatus
    {
        Canceled,
        CameraFault,
        SelectionFault,
        PictureAvailable = 4
    }
}
