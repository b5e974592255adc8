/*
 * Holds the release-notes page data as a two-level tree: the page's Notes lists titled groups
 * whose items are titled groups of single notes. Each note keeps its text, an optional url and
 * anchor, and a browser command. Each group may carry a filename; its open command asks the
 * application services to display that release-notes file, with IsLoading set around the call.
 */
using BatMobile.Skeleton.Framework;
using Newtonsoft.Json;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Settings.ReleaseNotes
{
	public abstract class ReleaseNotesViewModelBase : PageSkeletonViewModelBase
	{
		public ObservableCollectionExtended<TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>> Notes { get; set; }

		public override string Title => BatMobile.Wording.ReleaseNotes.mainTitle;

		public override string NavigationId => "releaseNotes";

		public ReleaseNotesViewModelBase() : base(true)
		{
			Notes = new ObservableCollectionExtended<TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>>();
		}
	}
	public class ReleaseNoteViewModel
	{
		public string Text { get; set; }
		public string Url { get; set; }
		public string Anchor { get; set; }
		/// <summary>
		/// With the constructor's empty-string defaults this is false; it is true only when both
		/// Url and Anchor are non-empty.
		/// </summary>
		public bool HasAnchor => !string.IsNullOrEmpty(Url) && !string.IsNullOrEmpty(Anchor );
		public MutexAsyncCommand OpenBrowserCommand { get; set; }

		public ReleaseNoteViewModel(string text, string url="", string anchor = "")
		{
			Text = text;
			Url = url;
			Anchor = anchor;
			// The command's string parameter is what reaches Tools.OpenInBrowser; Url is not
			// passed here.
			OpenBrowserCommand = new MutexAsyncCommand<string>(Tools.OpenInBrowser);
        }

        public override string ToString() => Text;
    }
	public class TitledItemsViewModel<T> : SolbeRia.XForms.SDK.Utils.ObservableObject
	{
		public string Title { get; set; }
		public List<T> Items { get; set; }
		private string _filename;
		public string Filename
		{
			get { return _filename; }
			set
			{
				_filename = value; 
				OnPropertyChanged(nameof(Filename));
                // FilenameNotEmpty is computed from Filename, so its change has to be raised here
                // too or bound views keep the old value.
                OnPropertyChanged(nameof(FilenameNotEmpty));
            }
		}

        public bool FilenameNotEmpty => !string.IsNullOrEmpty(Filename);

		/// <summary>
		/// A new Label is built per item on every read, showing ToString: Text for a note, Title
		/// for a nested group.
		/// </summary>
		public List<View> ItemsView => Items.Select(j=>new Label() { Text=j.ToString()}).Cast<View>().ToList();

		public MutexAsyncCommand OpenCommand { get; set; }
		public TitledItemsViewModel(string title, IEnumerable<T> items, string filename=null)
        {
            Title = title;
			// The items are copied into a new list here, so later changes to the source sequence
			// are not seen.
			Items = items.ToList();
			Filename = filename;
			OpenCommand = new MutexAsyncCommand(OpenAsync);
		}
		private bool _isLoading;
		public bool IsLoading { get { return _isLoading; } set { _isLoading = value; OnPropertyChanged(nameof(IsLoading)); } }

		private async Task OpenAsync()
		{
			// IsLoading is raised before the await and cleared after it, so a bound view can show
			// progress for the whole display call.
			IsLoading = true;
			await ApplicationServices.DisplayReleaseNotes(Filename);
			IsLoading =false;
		}

        public override string ToString() => Title;
	}
}
