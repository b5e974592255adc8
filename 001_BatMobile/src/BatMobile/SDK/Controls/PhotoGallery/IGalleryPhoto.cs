/*
 * Gallery photo with a selection state, a connection-error state and a way to retry its download.
 */
namespace BatMobile.SDK.Controls.PhotoGallery
{
    public interface IGalleryPhoto
    {
        string Photo { get; }

        bool IsSelected { get; set; }

        bool InConnectionErrorState { get; set; }

        void RetryDownloadPhoto();
    }
}
