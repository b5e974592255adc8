/*
 * Outcome of a photo gallery edit, from added through to no modification.
 */
namespace BatMobile.SDK.Controls.PhotoGallery
{
    public enum GalleryPossibleAction
    {
       Added,
       Modified, 
       Deleted,
       Cancelled,
       NoModification,
    }
}
