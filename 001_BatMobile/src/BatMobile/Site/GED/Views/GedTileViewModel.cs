/*
 * Tile view model for one GED document: it shows the attachment name, its size, a glyph chosen by
 * extension and, for image types, the local file path as its photo. Download state comes from the
 * resource cache. The first read of DocumentDownloaded starts a cache check, and on a hit that
 * check calls RetrieveFileAsync to obtain the local path. Opening a tile that is not downloaded
 * downloads it instead of opening it. DownloadRunning and CheckInProgress raise change
 * notifications, so ActionRunning stays current.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Tile;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Utils;
using BatMobile.Skeleton;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GED.Views
{
	public class GedTileViewModel : GedTileViewModelBase
	{
		private MyBaseDoc _model;
		/// <summary>
		/// Local path of the fetched file; set only by RetrieveFileAsync on success and null until
		/// then.
		/// </summary>
		private string _docPath;
		private bool _checkInProgress;
		private bool _imageVisible = false;
		private bool _labelVisible = true;

		public MyBaseDoc Model { get => _model; set => _model = value; }
		public override string Title => _model.AttachmentName;
		public override string Photo
		{
			get
			{
				var photo = string.Empty;
				// The extension is compared in lower case, so .JPG matches; a name without an
				// extension yields an empty string and falls to default.
				switch (Path.GetExtension(Model.AttachmentName).ToLower())
				{
					case ".png":
					case ".jpeg":
					case ".jpg":
					case ".mpeg":
					case ".bmp":
					case ".gif":
						if (string.IsNullOrEmpty(_docPath))
						{
							photo = string.Empty;
						}
						else
						{
							// This is a side effect of the getter: once the path is known, the
							// tile switches from the label to the image.
							photo = _docPath;

							ImageVisible = true;
							LabelVisible = false;
						}

						break;
					default:
						photo = string.Empty;

						break;
				}

				return photo;
			}
		}

		public override string Description => GedTools.GetGedItemSizeToString(Model.FileSize);
		public override string FileIconText
		{
			get
			{
				var icon = string.Empty;
				// Image types get no glyph because Photo shows them; unlisted types, and .dwg and
				// .csv, share the default glyph.
				switch (Path.GetExtension(Model.AttachmentName).ToLower())
				{
					case ".pdf":
						icon = ((char)0xF1C1).ToString();
						break;
					case ".doc":
					case ".docx":
						icon = ((char)0xF1C2).ToString();
						break;
					case ".xls":
					case ".xlsx":
						icon = ((char)0xF1C3).ToString();
						break;
					case ".ppt":
					case ".pptx":
						icon = ((char)0xF1C4).ToString();
						break;
					case ".mp3":
						icon = ((char)0xF1C7).ToString();
						break;
					case ".avi":
						icon = ((char)0xF1C8).ToString();
						break;
					case ".txt":
						icon = ((char)0xF15C).ToString();
						break;
					case ".png":
					case ".jpeg":
					case ".jpg":
					case ".mpeg":
					case ".bmp":
					case ".gif":
						icon = string.Empty;
						break;
					case ".dwg":
					case ".csv":
					default:
						icon = ((char)0xF15B).ToString();

						break;
				}

				return icon;
			}
		}

		public override bool ImageVisible
		{
			// The non-short-circuit & always reads DocumentDownloaded, so even a false flag starts
			// any pending cache check; the result stays false until the document is known to be on
			// the device.
			get => _imageVisible & DocumentDownloaded;
			set
			{
				_imageVisible = value;
				OnPropertyChanged();
			}
		}

		public override bool LabelVisible
		{
			get => _labelVisible & DocumentDownloaded;
			set
			{
				_labelVisible = value;
				OnPropertyChanged();
			}
		}

		public override bool DocumentDownloaded
		{
			get
			{
				if (_docDownloaded)
				{
					return true;
				}
				// The flag _photoCanBeRetrieved is cleared when the check starts, so later reads
				// only return the current value. The outcome reaches the UI through the
				// notifications raised by RetrieveFileAsync.
				if (!CheckInProgress && _photoCanBeRetrieved)
				{
					_photoCanBeRetrieved = false;
					// A getter cannot await, so the task is started and discarded.
					var _ = CheckDocumentDownloadedAsync();
				}

				return _docDownloaded;
			}
		}
		public override bool DownloadRunning
		{
			get => _downloadRunning;
			set
			{
				_downloadRunning = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ActionRunning));
			}
		}

		public bool CheckInProgress
		{
			get => _checkInProgress;
			set
			{
				_checkInProgress = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ActionRunning));
			}
		}

		public override bool ActionRunning => DownloadRunning || CheckInProgress;

        public override bool IsSigned => _model.SignatureState == SignatureState.Signed;

        public GedTileViewModel(MyBaseDoc model)
        {
            _model = model;
            OpenCommand = new MutexAsyncCommand(OpenAsync);
            IsItem = true;
            // Setting through the property raises change notifications for both DownloadRunning
            // and ActionRunning.
            DownloadRunning = false;
        }

        async Task CheckDocumentDownloadedAsync()
		{
            CheckInProgress = true;
            // The cache check gives no path, so a hit is followed by RetrieveFileAsync, which sets
            // _docPath and raises the UI notifications.
            _docDownloaded = await ResourceBringerService.Instance.CheckFileInCacheAsync(Model.GetAttachmentKey(), ResourceFormat.NONE);
            CheckInProgress = false;
            if (_docDownloaded)
            {
                await RetrieveFileAsync();
            }
		}

        protected async Task OpenAsync()
		{
			// A downloaded document with a path is opened. One that is downloaded but has no path
			// shows a retrieve error. Otherwise the document is only downloaded, and a later tap
			// opens it.
			if (DocumentDownloaded)
			{
				if (_docPath != null)
				{
                    try
                    {
                        // Errors from the platform opener are shown with their message instead of
                        // propagating.
                        await DependencyService.Get<IUriOpener>().OpenUri(_docPath);
                    }
                    catch (Exception e)
                    {
                        await Messager.MessageAsync(Wording.Ged.openDocErrorTitle, string.Format(Wording.Ged.openDocErrorMsg, e.Message), Wording.Skeleton.ok);
                    }
				}
				else
				{
                    await Messager.MessageAsync(Wording.Ged.retrieveDocErrorTitle, Wording.Ged.retrieveDocErrorMsg, Wording.Skeleton.ok);
                }
			}
			else
			{
				await RetrieveFileAsync();
			}
		}

        public async Task RetrieveFileAsync()
        {
            // This guard stops a second fetch of the same tile, for example a tap while
            // DownloadAllFolderDocumentsAsync is already fetching it.
            if (!DownloadRunning)
            {
                DownloadRunning = true;

                BringResourceResult result = await ResourceBringerService.Instance.BringResourceFileAsync(Model.GetAttachmentKey(), Model.GetAttachmentWebServiceRelativeURI(), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.ShowsMessages);
                if (result.ResourceAvailable)
				{
					_docPath = result.ResourcePath;
                    _docDownloaded = true;
                    // DocumentNotDownloaded and the visibility flags are derived from
                    // _docDownloaded, so each is raised explicitly. Photo is then re-read and may
                    // switch the tile to the image.
                    OnPropertyChanged(nameof(DocumentDownloaded));
                    OnPropertyChanged(nameof(DocumentNotDownloaded));
                    OnPropertyChanged(nameof(ImageVisible));
                    OnPropertyChanged(nameof(LabelVisible));
                    OnPropertyChanged(nameof(Photo));
                }

				// The flag is also reset when the resource was not available, so the tile can try
				// again.
				DownloadRunning = false;
            }
        }
	}
}
