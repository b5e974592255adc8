using System;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Synchronization
{
	public static class DocumentBaseSynchronizationHelper
	{
		public static bool IsCommitableDocument(this ISynchronizable document)
		{
			// Only documents flagged for update or removal are pushed.
			return document.ActionFlag == ActionFlag.ToUpdate || document.ActionFlag == ActionFlag.ToRemove;
		}

		public static async Task DeleteDocumentAsync(DocumentBase doc)
		{
			try
			{
				var documentService = doc.GetDocumentService();
				// Remote deletion comes first so a failed remote call leaves the local copy for
				// retry.
				await documentService.DeleteDocumentAsync().NoSync();
				await doc.DeleteLocalAsync().NoSync();
			}
			catch (ApiException ae) when (ae.IsDocumentMissing())
			{
				// The document does not exit on remote : delete local anyhow
				await doc.DeleteLocalAsync().NoSync();
			}
		}

		public static async Task CommitAttachmentsAsync(DocumentBase doc)
		{
			// If this document is an illustrated document, Commit all attachments
			if (doc is IIllustrated iIllustratedDoc)
			{
				try
				{
					// Runs after the document put, so it sees the revision just stored.
					StandardResponse<IIllustrated> response = await iIllustratedDoc.CommitAttachments().NoSync();

					// Is it the first commit for this attachment ?
					if (!string.IsNullOrEmpty(response?.Rev))
					{
						// Store the attachment doc revision
						doc.Revision = response?.Rev;
					}
				}
				catch (Exception)
				{
					// If the transaction failed, save the document locally before rethrowing
					await doc.SaveForImport().NoSync();
					// The local save keeps a revision obtained by the earlier put before the error
					// propagates.
					throw;
				}
			}
		}

		public static async Task CommitDocumentAsync<T>(DocumentBase doc, Func<T, string> getRevision)
		{
			var documentService = doc.GetDocumentService();

			try
			{
				// The first attempt passes false; on a 409 conflict it is retried once with true.
				T response = await documentService.PutDocumentAsync<T>(false).NoSync();

				if (!string.IsNullOrEmpty(getRevision(response)))
				{
					doc.Revision = getRevision(response);
				}
			}
			catch (ApiException ae) when (ae.IsDocumentMissing())
			{
				// The document does not exit on remote : delete local
				await doc.DeleteLocalAsync().NoSync();
				// A document missing remotely is removed locally and its attachments are not
				// committed.
				return;
			}
			catch (ApiException ae) when ((int)ae.StatusCode == 409)
			{
				// A second conflict or failure here is not caught and propagates to the caller.
				T response = await documentService.PutDocumentAsync<T>(true).NoSync();

				if (!string.IsNullOrEmpty(getRevision(response)))
				{
					doc.Revision = getRevision(response);
				}
			}

			// If the document has attachments, then commit attachments
			await CommitAttachmentsAsync(doc).NoSync();

			// The flag is cleared and saved only after document and attachments both succeed, so a
			// failure leaves it committable.
			doc.ActionFlag = ActionFlag.None;
			await doc.SaveForImport().NoSync();
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class CommitIgnoreAttribute : Attribute
	{
	}
}
