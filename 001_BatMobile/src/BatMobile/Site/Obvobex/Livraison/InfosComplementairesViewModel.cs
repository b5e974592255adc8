/*
 * Keeps an editable list of complementary infos for a plan and records each accepted user change
 * in a history that is later replayed on a PlanInfosEditor. Add, edit and delete run through mutex
 * commands that can execute only while UpdateIsEditable has set the editable flag. Add and edit
 * open an edition popup that refuses a key already used by another listed item, and delete asks
 * for confirmation first. Each accepted change is appended to the history and applied to the
 * listed items (and to the plan's list for add and delete, when a plan was given), then sets
 * HasChanged and calls the supplied callback.
 */
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.SDK.Controls;
using BatMobile.Services;
using BatMobile.Suggestions;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;
using Wording = BatMobile.Wording;

namespace BatMobile.Site.Obvobex.Livraison
{
	public class InfosComplementairesViewModel : ObservableObject
	{
		#region Properties

		/// <summary>
		/// Null when the single-argument constructor is used; add and delete then change only the
		/// bound collection.
		/// </summary>
		readonly PlanInfos _planInfos;

		/// <summary>
		/// Called after every accepted change; may be null.
		/// </summary>
		readonly System.Action _invokeValuesChanged;

		readonly PlanInfosEditor _planInfosEditor;

		/// <summary>
		/// Title suggestions passed to every edition popup; empty until LoadVMAsync has run.
		/// </summary>
		readonly List<SimpleEmphasizableItem> _suggestions;

		/// <summary>
		/// Item1 is a clone of the new, added or deleted state, Item2 the action, Item3 a clone of
		/// the pre-edit state for Modified and null otherwise; entries keep the order of the user's
		/// actions.
		/// </summary>
		public List<Tuple<InfoComplementaire, DocumentAction, InfoComplementaire>> InfosComplementairesHistory {
			get; set;
		}

		public bool HasChanged { get; set; } = false;

		public bool IsAnyInfosComplementaires => InfosComplementaires.Any();

		public ObservableCollectionExtended<InfoComplementaireViewModel> InfosComplementaires { get; set; }

		/// <summary>
		/// Subscribed in the constructor and removed in Unload.
		/// </summary>
		readonly WeakEventHandler<NotifyCollectionChangedEventArgs> _infosComplementairesCollectionChanged;

		/// <summary>
		/// False by default, so all three commands stay disabled until UpdateIsEditable(true).
		/// </summary>
		bool _isEditable;

		#endregion

		#region Commands

		public MutexAsyncCommand<InfoComplementaireViewModel> DeleteInfoComplementaireCommand { get; set; }

		public MutexAsyncCommand AddInfoComplementaireCommand { get; set; }

		public MutexAsyncCommand<InfoComplementaireViewModel> EditInfoComplementaireCommand { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Chains to the other constructor first so the collection and commands exist; the plan's
		/// own model instances are wrapped, so an edit copied into a listed item changes the plan's
		/// model in place.
		/// </summary>
		public InfosComplementairesViewModel(PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged) : this(invokeValuesChanged)
		{
			_planInfos = planInfos;
			_planInfosEditor = planInfosEditor;

			InfosComplementaires.AddRange(_planInfos.AdditionalInfoComplementaires.Select(ic => new InfoComplementaireViewModel(ic)));
		}

		public InfosComplementairesViewModel(Action invokeValuesChanged)
		{
			_invokeValuesChanged = invokeValuesChanged;

			_infosComplementairesCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(InfosComplementaires_CollectionChanged);

			_suggestions = new List<SimpleEmphasizableItem>();

			InfosComplementaires = new ObservableCollectionExtended<InfoComplementaireViewModel>();

			InfosComplementaires.CollectionChanged += _infosComplementairesCollectionChanged.Handler;

			InfosComplementairesHistory = new List<Tuple<InfoComplementaire, DocumentAction, InfoComplementaire>>();

			DeleteInfoComplementaireCommand = new MutexAsyncCommand<InfoComplementaireViewModel>(DeleteInfoComplementaireAsync, o => _isEditable);

			EditInfoComplementaireCommand = new MutexAsyncCommand<InfoComplementaireViewModel>(EditInfoComplementaireAsync, o => _isEditable);

			AddInfoComplementaireCommand = new MutexAsyncCommand(AddInfoComplementaireAsync, () => _isEditable);
		}

		/// <summary>
		/// Leaves the list untouched when no suggestions object is returned or it holds none.
		/// </summary>
		async Task InitializeIntituleSuggestions()
		{
			BatMobile.Suggestions.Suggestions suggestions = await BatMobile.Suggestions.Suggestions.GetOrCreateCurrentSuggestionsAsync();

			if (suggestions != null && suggestions.IntituleInfosSuggestions.Any()) _suggestions.AddRange(suggestions.IntituleInfosSuggestions.Select(sug => new SimpleEmphasizableItem(sug, true, null)));
		}

		#endregion

		/// <summary>
		/// Keeps the computed IsAnyInfosComplementaires binding in step with every change to the
		/// list.
		/// </summary>
		void InfosComplementaires_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(IsAnyInfosComplementaires));
		}

		void ApplyValuesChanged()
		{
			HasChanged = true;

			_invokeValuesChanged?.Invoke();
		}

		/// <summary>
		/// Returns true only when the user accepts a value whose key no other listed item shares;
		/// originalModel is excluded so an edited item does not clash with itself. The popup is
		/// closed whatever the outcome.
		/// </summary>
		protected async Task<bool> LaunchInfoComplementaireEditionProcess(InfoComplementaireViewModel infoComplementaireVM, InfoComplementaire originalModel, IEnumerable<SimpleEmphasizableItem> intituleSuggestions)
		{
			InfoComplementaireEditionPopup editionPopup = new InfoComplementaireEditionPopup(infoComplementaireVM, intituleSuggestions);

			await DisplayPopupService.Instance.PushPopupAsync(editionPopup);

			bool result = await editionPopup.WaitForResultAsync();

			while (result)
			{
				if (!InfosComplementaires.Where(ic => !ic.Model.Equals(originalModel))
										  .Any(ic => ic.Model.HasSameKey(infoComplementaireVM.Model)))
					break;

				// Answering no re-waits on the same popup for another attempt; answering yes ends
				// the edition as cancelled.
				bool infoMessageResult = await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no);

				if (!infoMessageResult)
					result = await editionPopup.WaitForResultAsync();
				else
				{
					result = false;
					break;
				}
			}

			await DisplayPopupService.Instance.ClosePopupAsync(editionPopup);

			return result;
		}

		/// <summary>
		/// Each command re-queries the flag at once, so bound controls enable or disable
		/// immediately.
		/// </summary>
		public void UpdateIsEditable(bool value)
		{
			_isEditable = value;

			DeleteInfoComplementaireCommand?.ChangeCanExecute();
			EditInfoComplementaireCommand?.ChangeCanExecute();
			AddInfoComplementaireCommand?.ChangeCanExecute();
		}

		public void Unload()
		{
			InfosComplementaires.CollectionChanged -= _infosComplementairesCollectionChanged.Handler;
		}

		public async Task LoadVMAsync()
		{
			await InitializeIntituleSuggestions();
		}

		/// <summary>
		/// Replays the history in recorded order, so an item added earlier exists before a later
		/// entry modifies or deletes it; other actions are skipped and the history is not cleared
		/// here.
		/// </summary>
		public virtual void ApplyInfosComplementairesChanges(PlanInfosEditor planInfosEditor)
		{
			foreach (Tuple<InfoComplementaire, DocumentAction, InfoComplementaire> item in InfosComplementairesHistory)
			{
				switch (item.Item2)
				{
					case DocumentAction.Modified:
						planInfosEditor.ModifyInfoComplementaire(item.Item1, item.Item3);
						break;
					case DocumentAction.Added:
						planInfosEditor.AddInfoComplementaire(item.Item1);
						break;
					case DocumentAction.Deleted:
						planInfosEditor.DeleteInfoComplementaire(item.Item1);
						break;
				}
			}
		}

		public async Task EditInfoComplementaireAsync(InfoComplementaireViewModel infoComplementaire)
		{
			// The popup edits a clone, so cancelling leaves the listed item unchanged.
			InfoComplementaireViewModel editedInfoCompVM = new InfoComplementaireViewModel(infoComplementaire.Model.Clone());

			bool result = await LaunchInfoComplementaireEditionProcess(editedInfoCompVM, infoComplementaire.Model, _suggestions);

			if (result)
			{
				// Recorded before Copy so the original's clone still holds the old values; editing
				// Intitule "A" to "B" records (B, Modified, A).
				InfosComplementairesHistory.Add(new Tuple<InfoComplementaire, DocumentAction, InfoComplementaire>(editedInfoCompVM.Model.Clone(), DocumentAction.Modified, infoComplementaire.Model.Clone()));

				infoComplementaire.Copy(editedInfoCompVM);

				ApplyValuesChanged();
			}
		}

		public async Task DeleteInfoComplementaireAsync(InfoComplementaireViewModel infoComplementaire)
		{
			// A null item or a declined confirmation leaves everything unchanged.
			bool result = infoComplementaire != null;

			if (result)
				result = await Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no);

			if (result)
			{
				InfosComplementairesHistory.Add(new Tuple<InfoComplementaire, DocumentAction, InfoComplementaire>(infoComplementaire.Model.Clone(), DocumentAction.Deleted, null));

				// The plan's list is searched for the very model instance the view model wraps.
				_planInfos?.AdditionalInfoComplementaires.Remove(infoComplementaire.Model);
				InfosComplementaires.Remove(infoComplementaire);

				ApplyValuesChanged();
			}
		}

		public async Task AddInfoComplementaireAsync()
		{
			InfoComplementaire newInfoComplementaire = new InfoComplementaire();

			// Passing null as the original means every listed item is checked for a duplicate key;
			// on cancel the new model is simply dropped.
			bool result = await LaunchInfoComplementaireEditionProcess(new InfoComplementaireViewModel(newInfoComplementaire), null, _suggestions);

			if (result)
			{
				// The added model is recorded as a clone, so later edits to the instance held by
				// the plan and the view list cannot change the recorded entry.
				InfosComplementairesHistory.Add(new Tuple<InfoComplementaire, DocumentAction, InfoComplementaire>(newInfoComplementaire.Clone(), DocumentAction.Added, null));

				// The same instance goes to the plan and to the view, so a later edit through Copy
				// reaches both.
				_planInfos?.AdditionalInfoComplementaires.Add(newInfoComplementaire);
				InfosComplementaires.Add(new InfoComplementaireViewModel(newInfoComplementaire));

				ApplyValuesChanged();
			}
		}
	}
}
