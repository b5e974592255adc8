/*
 * Drives a popup for picking one audit form out of a tree of form groups and returns the chosen
 * form id, or null on cancel. SelectedItemList is the breadcrumb path, rooted in a synthetic
 * "Home" group, and CurrentLevelItems always shows the children of its last entry. LoadVMAsync
 * builds the root level and an optional pre-selection path. NavigateToNextLevelAsync, RefocusAsync
 * and Cancel move down or up the path. SelectFormAsync pushes the popup and waits on a
 * TaskCompletionSource that ValidateChoiceAsync or CancelSelectionAsync completes.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Audit.FormTemplates.Selection;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.Edition
{
	public class AuditFormSelectionViewModel : ObservableObject
	{
		private bool _isNotNavigating;
		public ObservableCollectionExtended<AuditFormTemplateItemViewModelBase> SelectedItemList { get; set; }
		public ObservableCollection<string> TitleList { get; set; }
		public ObservableCollectionExtended<AuditFormTemplateItemViewModelBase> CurrentLevelItems { get; set; }
		public bool AnyData { get => CurrentLevelItems.Any(); }
		private int _indexToMoveTo = 0;
		public int IndexToMoveTo { get => _indexToMoveTo; set { _indexToMoveTo = value; OnPropertyChanged(); } }
		private int _currentIndex;
		public int CurrentIndex { get => _currentIndex; set { _currentIndex = value; OnPropertyChanged(); } }
		private AuditFormSelectionPopup _currentPopup;
		/// <summary>
		/// Top-level items, forms first then groups, kept so Cancel can restore the root level once
		/// the path is empty.
		/// </summary>
		private List<AuditFormTemplateItemViewModelBase> _baseLevelItems = new List<AuditFormTemplateItemViewModelBase>();
		public bool IsNotNavigating {
			get {
				return _isNotNavigating;
			}
			set {
				_isNotNavigating = value;
				OnPropertyChanged();
			}
		}
		public int CurrentLevel = 0;
		public MutexAsyncCommand CancelSelectionCommand { get; set; }
		public MutexAsyncCommand CancelSelectionWithBackCommand { get; set; }
		public MutexAsyncCommand<AuditFormTemplateItemViewModelBase> RefocusCommand { get; set; }
		private TaskCompletionSource<string> _tcsSelection;
		public List<string> PreSelectedItems = new List<string>();
		public int DeepestLevel = 0;

		public AuditFormSelectionViewModel()
		{
			CancelSelectionCommand = new MutexAsyncCommand(CancelSelectionAsync);
			CancelSelectionWithBackCommand = new MutexAsyncCommand(CancelSelectionWithBackAsync);
			RefocusCommand = new MutexAsyncCommand<AuditFormTemplateItemViewModelBase>(RefocusAsync);
			SelectedItemList = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>();
			CurrentLevelItems = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>();
		}

		/// <summary>
		/// Cuts the path back to the tapped crumb and shows its children; e.g. path [Home, A, B, C]
		/// with A tapped gives index 1, keeps [Home, A] and sets CurrentLevel to 1. An item not on
		/// the path changes nothing.
		/// </summary>
		private async Task RefocusAsync(AuditFormTemplateItemViewModelBase itemVM)
		{
			if (SelectedItemList.Contains(itemVM))
			{
				var index = SelectedItemList.IndexOf(itemVM);
				var keepItems = SelectedItemList.Take(index + 1).ToList();
				SelectedItemList.Clear();
				SelectedItemList.AddRange(keepItems);
				CurrentLevelItems.Clear();
				CurrentLevelItems.AddRange((SelectedItemList.Last() as AuditFormTemplateGroupItemViewModel).Items);
				OnPropertyChanged(nameof(AnyData));
				CurrentLevel = index;
				IndexToMoveTo = CurrentLevel;
			}
		}

		/// <summary>
		/// Depth-first search returning group ids from this group down to the one holding the form
		/// directly, or null. E.g. G1 containing G2 containing form F gives [G1, G2]. Direct forms
		/// are checked before subgroups.
		/// </summary>
		private List<string> GetRightGroup(AuditFormTemplateGroupItemViewModel group, string formId)
		{
			foreach (var form in group.Forms)
			{
				if (form.Id.Equals(formId))
					return new List<string> { group.Id };
			}

			foreach (var fli in group.Groups)
			{
				var list = GetRightGroup(fli, formId);
				if (list != null)
				{
					list.Insert(0, group.Id);
					return list;
				}
			}

			return null;
		}

		/// <summary>
		/// Picking a group does nothing here; only a form closes the popup. TrySetResult keeps a
		/// second completion from throwing.
		/// </summary>
		public async Task ValidateChoiceAsync(AuditFormTemplateItemViewModelBase itemSelected)
		{
			if (itemSelected.ItemType == SelectionItemType.Form)
			{
				await DisplayPopupService.Instance.ClosePopupAsync(_currentPopup).ConfigureAwait(true);
				_tcsSelection?.TrySetResult(itemSelected.Id);
			}
		}

		/// <summary>
		/// The counter is decremented even when already at 0, but the lists change only while the
		/// result stays non-negative.
		/// </summary>
		public void Cancel()
		{
			CurrentLevel--;
			if (CurrentLevel >= 0)
			{
				SelectedItemList.Remove(SelectedItemList.Last());
				CurrentLevelItems.Clear();
				if (SelectedItemList.Count > 0)
				{
					CurrentLevelItems.AddRange((SelectedItemList.Last() as AuditFormTemplateGroupItemViewModel).Items);
				}
				else
				{
					CurrentLevelItems.AddRange(_baseLevelItems);
				}
			}
		}

		public async Task CancelSelectionWithBackAsync()
		{
			// With only the Home root on the path there is no parent to go back to, so back closes
			// the popup with a null result; otherwise [Home, A, B] refocuses on A.
			if (SelectedItemList.Count <= 1)
			{
				await CancelSelectionAsync();
			}
			else
			{
				await RefocusAsync(SelectedItemList.ElementAt(SelectedItemList.Count - 2));
			}
		}
		public async Task CancelSelectionAsync()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(_currentPopup).ConfigureAwait(true);
			_tcsSelection?.TrySetResult(null);
		}

		public async Task LoadVMAsync(IEnumerable<AuditFormTemplate> availableTemplates, string preSelectedFormId = null)
		{
			var (listGroup, listForm, listOfAllForms, deepestLevel) = await AuditCompositionServices.GetCompositionItemsFromTemplatesAsync(availableTemplates).ConfigureAwait(true);
			DeepestLevel = deepestLevel;
			_baseLevelItems.AddRange(listForm.Concat<AuditFormTemplateItemViewModelBase>(listGroup));
			// Child groups are refreshed concurrently so their Items are sorted forms-then-groups
			// before they are shown.
			await Task.WhenAll(_baseLevelItems.OfType<AuditFormTemplateGroupItemViewModel>().Select(fli => fli.RefreshAsync(CompositionSort.FormThenGroup)).ToList()).ConfigureAwait(true);

			SelectedItemList.Add(new AuditFormTemplateGroupItemViewModel(new AuditFormTemplateGroup() { Name = "Home" }) { Items = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>(_baseLevelItems) });
			CurrentLevelItems.AddRange(_baseLevelItems);

			// The id must exist both among the templates passed in and in the composed form list
			// before a path is built.
			if (!string.IsNullOrEmpty(preSelectedFormId) && availableTemplates.Any(t => string.Equals(t.Id, preSelectedFormId)) && listOfAllForms.Any(f => string.Equals(f.Id, preSelectedFormId)))
			{
				var selectedForm = listOfAllForms.First(t => string.Equals(t.Id, preSelectedFormId));
				
				if (!string.IsNullOrEmpty(selectedForm.GroupId))
				{
					foreach (var group in listGroup)
					{
						var preSelectedItems = GetRightGroup(group, preSelectedFormId);
						if (preSelectedItems != null)
							PreSelectedItems.AddRange(preSelectedItems);
					}
				}

				// The form id goes last, after the group ids leading to it.
				PreSelectedItems.Add(preSelectedFormId);
			}
		}

		/// <summary>
		/// Replays PreSelectedItems one id per call, or auto-enters a level whose only item is a
		/// group. E.g. [G1, G2, F]: the first call enters G1, the second enters G2, and the third
		/// consumes F without a match, because forms are excluded, so navigation stops.
		/// </summary>
		public async Task NavigateToNextLevelAsync(bool needToNavigateToNextLevel = false)
		{
			IsNotNavigating = false;
			if (PreSelectedItems.Any())
			{
				var selectedItem = CurrentLevelItems.FirstOrDefault(item => item.Id.Equals(PreSelectedItems.First()) && !(item.ItemType == SelectionItemType.Form));
				// The id is consumed even when nothing matches, so the replay cannot loop on it.
				PreSelectedItems.RemoveAt(0);
				if (selectedItem != null)
				{
					SelectedItemList.Add(selectedItem);
					needToNavigateToNextLevel = PreSelectedItems.Any();
				}
				else
				{
					// An unmatched id adds nothing to the path, so the level stays where it is.
					needToNavigateToNextLevel = false;
				}

			}
			else if (!needToNavigateToNextLevel && CurrentLevelItems.Count == 1 && CurrentLevelItems.First().ItemType == SelectionItemType.Group)
			{
				SelectedItemList.Add(CurrentLevelItems.First());
				needToNavigateToNextLevel = true;
			}

			// A true value passed in with no pre-selection descends into whatever is already last
			// on the path.
			if (needToNavigateToNextLevel)
			{
				CurrentLevelItems.Clear();
				CurrentLevelItems.AddRange((SelectedItemList.Last() as AuditFormTemplateGroupItemViewModel).Items);
				OnPropertyChanged(nameof(AnyData));
				CurrentLevel++;
				IndexToMoveTo = CurrentLevel;
			}
			else
			{
				// Cleared at the start and set again only when no descent happened.
				IsNotNavigating = true;
			}
		}

		public async Task<string> SelectFormAsync()
		{
			// A fresh source for each call. The returned task finishes only when
			// ValidateChoiceAsync or CancelSelectionAsync completes it.
			_tcsSelection = new TaskCompletionSource<string>();
			_currentPopup = new AuditFormSelectionPopup(this);
			await DisplayPopupService.Instance.PushPopupAsync(_currentPopup).ConfigureAwait(true);
			return await _tcsSelection.Task.ConfigureAwait(true); ;
		}
	}
}
