/*
 * Immutable pair of a file name and a gallery action, set once through the constructor and exposed
 * as read-only properties.
 */
using BatMobile.SDK.Controls.PhotoGallery;

namespace BatMobile.Site.Reserve.Edition
{
    public class GalleryAction
    {
        public string FileName {get;}
        public GalleryPossibleAction Action {get;}

        public GalleryAction(string fileName, GalleryPossibleAction action) : base()
        {
            FileName = fileName;
            Action = action;
        }
    }
}
