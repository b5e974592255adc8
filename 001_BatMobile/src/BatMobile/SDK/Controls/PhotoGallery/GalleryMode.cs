/*
 * Photo gallery layout, either a grid or a horizontal strip.
 */
namespace BatMobile.SDK.Controls.PhotoGallery
{
    public enum GalleryMode
    {
        Grid,
        Horizontal
    }
}
