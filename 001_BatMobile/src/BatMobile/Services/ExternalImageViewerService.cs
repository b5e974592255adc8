/*
 * Opens an attachment's photo outside the app, in the way each platform supports. The attachment
 * comes from param when it is a PieceJointeViewModel, else from pvm; with neither, nothing
 * happens. Errors are shown in a dialog whose text includes the exception message.
 */
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Services
{
    public class ExternalImageViewerService
    {
        public ExternalImageViewerService() { }

        /// <summary>
        /// Overload without a separate view model, so only param can supply the attachment.
        /// </summary>
        public async Task OpenPieceJointeFullScreen(object param, System.Collections.Generic.IEnumerable<IGalleryPhoto> photos) => 
            await OpenPieceJointeFullScreen(param, null, photos);
        

        public async Task OpenPieceJointeFullScreen(object param, PieceJointeViewModel pvm, System.Collections.Generic.IEnumerable<IGalleryPhoto> photos)
        {
            var pjvm = param as PieceJointeViewModel;
            PieceJointeViewModel currentItem = pjvm ?? pvm;

            if (currentItem != null)
            {
                try
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {
                        // On Android only the current photo's URI is opened.
                        await DependencyService.Get<IUriOpener>().OpenUri(currentItem.Photo);
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        if (await Permissions.RequestExternalStoragePermission())
                        {
                            // On iOS, after the storage permission is granted, every photo URI is
                            // opened with the current item's position as the start index; other
                            // platforms do nothing.
                            await DependencyService.Get<IUriOpener>().OpenUris(photos.Select(pj => pj.Photo).ToList(), photos.IndexOf(currentItem));
                        }
                    }
                }
                catch (Exception ex)
                {
                    await ApplicationServices.Messager.MessageAsync(Ged.openDocErrorTitle, string.Format(Ged.openDocErrorMsg, ex.Message), Wording.Skeleton.ok);
                }
            }
        }
    }
}
