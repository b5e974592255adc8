/*
 * Media picker with an event for each picked file and one on completion, an async photo pick, and
 * a Clean call.
 */
using System;
using System.Threading.Tasks;

namespace BatMobile.SDK.Picker
{
    public interface IMultiMediaPickerService
    {
        event EventHandler<MediaFile> OnMediaPicked;
        event EventHandler<MediaFile> OnMediaPickedCompleted;

        Task<MediaFile> PickPhotoAsync();

        void Clean();
    }
}
