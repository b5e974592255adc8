/*
 * Pairs a gallery file name with the action chosen for it.
 */
using BatMobile.SDK.Controls.PhotoGallery;

namespace BatMobile.Skeleton.Edition
{
    public class GalleryAction
    {
        public string FileName { get; }
        public GalleryPossibleAction Action { get; } 

        public GalleryAction(string fileName, GalleryPossibleAction action)
        {
            FileName = fileName;
            Action = action;
        }
    }
}
