/*
 * Pushes a site's pending shared-areas contacts changes. It loads the site by id and takes its
 * SharedAreasContacts document. It asks the document for a change set and passes that set to three
 * per-category services in turn. It then clears the document's ActionFlag and saves the document.
 * The change set is saved for import even when a service throws.
 */
using BatMobile.CouchDB.Document;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Synchronization.Services.SharedAreasContacts;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Clients.SharedAreas
{
	public class SharedAreasContactsSynchronizer
	{
		#region Fields

		private string _siteId;

		#endregion

		#region Constructors

		public SharedAreasContactsSynchronizer(string siteId)
		{
			_siteId = siteId;
		}

		#endregion

		#region Methods

		/// <summary>
		/// The services run one after another in a fixed order. If one throws, the later ones are
		/// skipped, the finally block still saves the change set, and the exception propagates, so
		/// the document's ActionFlag is not reset.
		/// </summary>
		protected async Task CommitChangesAsync(SharedAreasContactsChanges sharedAreasContactsChanges)
		{
			try
			{
				var changesServices = new List<ISharedAreasContactsService>()
				{
					new PropertyManagementCompaniesService(_siteId),
					new CoOwnershipBoardMembersService(_siteId),
					new ProjectManagerClientsService(_siteId)
				};

				foreach (var service in changesServices)
					await service.CommitChangesAsync(sharedAreasContactsChanges);
			}
			finally
			{
				await sharedAreasContactsChanges.SaveForImport();
			}
		}

		protected async Task CommitDocumentAsync(SharedAreasContacts localDocument)
		{
			var changes = await localDocument.GetSharedAreasContactsChangesAsync().NoSync();
			// A null change set skips the commit, but the flag is still cleared and the document
			// saved.
			if (changes != null)
				await CommitChangesAsync(changes);

			localDocument.ActionFlag = ActionFlag.None;
			await localDocument.SaveForImport();
		}

		public async Task CommitSharesAreasContactsAsync()
		{
			var site = await SitesAccessor.GetSiteAsync(_siteId).NoSync();
			// A missing site or a missing contacts document ends the call without any work.
			if (site != null)
			{
				var sharedAreasContacts = await site.GetSharedAreasContactsAsync().NoSync();
				if (sharedAreasContacts != null)
					await CommitDocumentAsync(sharedAreasContacts).NoSync();
			}
		}

		#endregion
	}
}
