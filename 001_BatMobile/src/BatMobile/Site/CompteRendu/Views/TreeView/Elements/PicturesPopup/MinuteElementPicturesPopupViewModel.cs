/*
 * View model for the pictures popup of a note element. It shows the popup first, then loads the
 * note's stored pictures and adds one gallery item per picture to the bindable collection. The
 * full screen command opens the tapped item together with the whole collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Services;
using Plugin.Media.Abstractions;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.PicturesPopup {
	public class MinuteElementPicturesPopupViewModel : ObservableObject {
		private MinuteElementNote _element;

		public ObservableCollection<IGalleryPhoto> Pictures { get; protected set; }
		public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

		public MinuteElementPicturesPopupViewModel(MinuteElementNote element) {
			_element = element;
			Pictures = new ObservableCollection<IGalleryPhoto>();
			OpenFullScreenCommand = new MutexAsyncCommand<object>(async (param) => {
				await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, Pictures);
			});
		}

		public async Task ShowPopupAsync() {
			await DisplayPopupService.Instance.PushPopupAsync(new MinuteElementPicturesPopup(this));
			// Loading runs after the popup is pushed. Because Pictures is observable, items appear
			// in the open popup as they are added.
			await LoadVMAsync();
		}

		public async Task LoadVMAsync() {
			// The fetched pictures are cloned, so the gallery items wrap the copies rather than
			// the fetched instances.
			var pictures = new System.Collections.Generic.List<Site.CompteRendu.Models.Elements.MinuteElementPicture>(
					await LazySerialization.GetBulkAsync<Site.CompteRendu.Models.Elements.MinuteElementPicture>(_element.Pictures))
				.Select(p => p.Clone()).ToList();

			foreach (var picture in pictures) {
				var pj = picture.GetPieceJointes().FirstOrDefault();

				// Only the first attachment of each picture is shown, and pictures without any
				// attachment are skipped.
				if (pj != null) {
					Pictures.Add(new PieceJointeViewModel(picture, pj));
				}
			}
		}
	}
}
