/*
 * Common base for the three shared-areas contact lists. It holds the shared document, a callback
 * to the parent page, the access service and an editable flag. Edits are recorded as history
 * tuples, and any entry marks the list as changed. Subclasses assign the three commands,
 * UpdateIsEditable refreshes them, and LaunchClientEditionProcessAsync runs the edit popup with a
 * duplicate check.
 */
using BatMobile.Services;
using BatMobile.Skeleton.Edition;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Clients.SharedAreas
{
	public abstract class SharedAreasElementsViewModelBase<T1, T2>
		: SolbeRia.XForms.SDK.Utils.ObservableObject
		where T1 : ClientBase
		where T2 : ClientViewModelBase
	{
		#region Fields

		protected SharedAreasContacts _sharedAreasContacts;
		protected Action _invokeValuesChanged;
		protected IAccessService _accessService;
		protected bool _isEditable;

		#endregion

		#region Properties

		/// <summary>
		/// HasChanged becomes true as soon as this list holds a single entry.
		/// </summary>
		public List<Tuple<T1, DocumentAction, T1>> ClientsHistory { get; set; }

		public ObservableCollectionExtended<T2> Clients { get; set; }

		/// <summary>
		/// Comparing to true makes a null history count as unchanged.
		/// </summary>
		public bool HasChanged => ClientsHistory?.Any() == true;

		public bool IsAnyClient => this.Clients.Any();

		public MutexAsyncCommand<T2> DeleteClientCommand { get; set; }

		public MutexAsyncCommand AddClientCommand { get; set; }

		public MutexAsyncCommand<T2> EditClientCommand { get; set; }

		#endregion

		#region Constructors

		protected SharedAreasElementsViewModelBase(SharedAreasContacts sharedAreasContacts, Action invokeValueChanged, IAccessService accessService)
		{
			_sharedAreasContacts = sharedAreasContacts;
			_invokeValuesChanged = invokeValueChanged;
			_accessService = accessService;

			Clients = new ObservableCollectionExtended<T2>();
			ClientsHistory = new List<Tuple<T1, DocumentAction, T1>>();
		}

		#endregion


		#region Methods

		protected void ApplyValuesChanged()
		{
			// The null-conditional call allows a missing callback.
			_invokeValuesChanged?.Invoke();
		}

		/// <summary>
		/// Returns true only when the user validates the popup and the client matches no other
		/// element. Elements equal to originalModel are excluded, so an edited client is not
		/// flagged as a duplicate of itself. On a duplicate, answering no waits on the same popup
		/// for a correction, and answering yes abandons the edit with false. The popup is closed on
		/// every non-throwing path.
		/// </summary>
		protected async Task<bool> LaunchClientEditionProcessAsync(ClientViewModelBase clientVM, ClientBase originalModel, IEnumerable<ClientViewModelBase> elements)
		{
			var editionPopup = new ClientEditionPopup(clientVM, Site.Decoupage.Model.Infos.TypeResidence.ResidencePrincipale);

			await DisplayPopupService.Instance.PushPopupAsync(editionPopup);
			var result = await editionPopup.WaitForResultAsync();
			while (result)
			{
				if (!elements.Where(p => !p.Model.Equals(originalModel)).Any(p => p.Model.IsEquivalentTo(clientVM.Model)))
					break;

				var infoMessageResult = await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no);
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
		/// The commands may still be null if a subclass has not set them. ChangeCanExecute makes
		/// bound controls re-query the commands after the flag changes.
		/// </summary>
		public void UpdateIsEditable(bool value)
		{
			_isEditable = value;
			DeleteClientCommand?.ChangeCanExecute();
			EditClientCommand?.ChangeCanExecute();
			AddClientCommand?.ChangeCanExecute();
		}

		#endregion
	}
}
