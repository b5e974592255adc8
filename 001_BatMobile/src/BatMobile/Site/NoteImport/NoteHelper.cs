/*
 * Fills app objects from an imported note. A defect (reserve) gets a title and the raw text, while
 * a minute element gets HTML built from the note's formatted content items. Each image URI is then
 * downloaded through a note service using the DTO's access token and attached as a piece jointe. A
 * download that fails is counted rather than thrown, and the count is reported to the user in one
 * notification popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.Reserve.Base;
using BatMobile.Synchronization.Services;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.NoteImport
{
	public static class NoteHelper
	{
		/// <summary>
		/// Milliseconds to wait before the single retry of a download that failed with a network
		/// exception.
		/// </summary>
		const int _retryDelay = 5000;
		
		/// <summary>
		/// Returns false on any failure rather than throwing; with no connection it returns false
		/// at once, without trying.
		/// </summary>
		static async Task<bool> DownloadPicture(Uri uri, NoteWebViewDto dto, IIllustrated illustratedDoc, bool secondChance = false)
		{
			try
			{
				if (!ConnectionHelper.HasInternetConnection) return false;

				var filename = uri.Segments.Last();
				// The file name is the last path segment; the client base is scheme and host (with its
				// port: Host alone dropped it), and the rest of the path minus the file name becomes the relative path.
				var noteService = new NoteService(new SpecificOAuth2ClientConfig(uri.Scheme + "://" + uri.Authority, uri.AbsolutePath.Replace(filename, string.Empty).Trim('/'), dto.AccessToken));

				using (var data = await noteService.GetNoteResponseAsync(filename))
				using (var st = await data.Content.ReadAsStreamAsync())
				{
					var newPj = await PieceJointe.Create(st, filename, illustratedDoc.GetAttachmentKey(filename), null);
					illustratedDoc.AddPieceJointe(newPj);
					return true;
				}
			}
			catch (Exception e) when (e.IsNetWorkException() && !secondChance)
			{
				await Task.Delay(_retryDelay);
				return await DownloadPicture(uri, dto, illustratedDoc, true);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Title and text sit in div elements, with an empty div between them. Leading and trailing
		/// newlines of an item become div breaks, and the item's bold, italic and underline flags
		/// wrap its text in nested tags.
		/// </summary>
		static string NoteToHtmlContent(NoteDto dto)
		{
			string result = string.Empty;
			if (!string.IsNullOrEmpty(dto.Title))
			{
				result += $"<div>{WebUtility.HtmlEncode(dto.Title)}</div>" + ((!string.IsNullOrEmpty(dto.StringContent)) ? "<div><br></div>" : string.Empty);
			}

			// Content items are only read when the note's overall text is non-empty.
			if (string.IsNullOrEmpty(dto.StringContent)) return result;

			result += "<div>";

			for (int i = 0; i < dto.ContentItems.Count; i++)
			{
				NoteContentItemDto item = dto.ContentItems[i];
				if (string.IsNullOrEmpty(item.Content.StringContent)) continue;

				string stringContent = item.Content.StringContent;

				// Handle the extra line breaks as extra <br> tags or <div> elements
				int extraLinesStart = 0;
				if (stringContent.StartsWith("\n"))
				{
					for (int j = 0; j < stringContent.Length; j++)
					{
						if (stringContent[j] != '\n') break;
						extraLinesStart++;
					}
				}

				int extraLinesEnd = 0;
				// Content made only of newlines is skipped here, so its breaks are already counted
				// once by the leading loop.
				if (!stringContent.Replace("\n", string.Empty).Equals(string.Empty) && stringContent.EndsWith("\n"))
				{
					for (int j = item.Content.StringContent.Length - 1; j > 0; j--)
					{
						if (stringContent[j] != '\n') break;
						extraLinesEnd++;
					}
				}

				// Prepend the line breaks tags
				for (int j = 0; j < extraLinesStart; j++)
				{
					// The first break closes the current div and opens a new one; each further
					// break also adds a br. For example, "\n\nHello\n" gives
					// "</div><div><br></div><div>Hello</div><div>".
					result += ((j > 0) ? "<br>" : string.Empty) + "</div><div>";
				}

				// Add item attributes tags
				List<string> tags = GetContentItemAttributesTags(item.Attributes);
				foreach (var tag in tags)
				{
					result += $"<{tag}>";
				}

				// Actual content, handling line breaks
				result += WebUtility.HtmlEncode(item.Content.StringContent.Trim('\n')).Replace("\n\n", "</div><br><div>").Replace("\n", "<br>");

				// Close all tags
				tags.Reverse();
				foreach (var tag in tags)
				{
					result += $"</{tag}>";
				}

				// Append the line breaks tags
				for (int j = 0; j < extraLinesEnd; j++)
				{
					result += ((j > 0) ? "<br>" : string.Empty) + "</div><div>";
				}
			}

			result += "</div>";
			return result;
		}

		static List<string> GetContentItemAttributesTags(NoteContentItemAttributesDto dto)
		{
			List<string> tags = new List<string>();
			if (dto != null)
			{
				if (dto.Bold) tags.Add("b");
				if (dto.Italic) tags.Add("i");
				if (dto.Underline) tags.Add("u");
			}
			return tags;
		}

		public async static Task CompleteDefectAsync(NoteWebViewDto dto, ReserveModelBase reserve)
		{
			// The title is the first trimmed line that is not blank; it is null if the note has no
			// text.
			reserve.Intitule = GetContentStrings(dto)?.FirstOrDefault(item => !string.IsNullOrWhiteSpace(item));
			reserve.Observations = dto.Note.StringContent;

			int downloadErrorsCount = 0;
			foreach (var uri in dto.Note.ImagesURIs)
			{
				if (!await DownloadPicture(uri, dto, reserve))
				{
					downloadErrorsCount++;
				}
			}

			if (downloadErrorsCount > 0)
			{
				await NotificationPopup.LaunchNewNotificationAsync(downloadErrorsCount > 1 ? string.Format(Wording.Business.imagesDownloadError, downloadErrorsCount) : Wording.Business.singleImageDownloadError, NotificationMode.Info);
			}
		}

		/// <summary>
		/// Every line is kept, including blank ones, and each is trimmed; null is returned when the
		/// DTO, its note or its text is null.
		/// </summary>
		public static IEnumerable<string> GetContentStrings(NoteWebViewDto dto)
		{
			var content = dto?.Note?.StringContent;
			if (content != null)
			{
				List<string> result = content.Split('\n').ToList();
				for (int i = 0; i < result.Count; i++) result[i] = result[i].Trim();
				return result;
			}
			return null;
		}

		public async static Task CompleteMinuteElementAsync(NoteWebViewDto dto, MinuteElementViewModelBase elementVM, SiteMinuteInfos minuteInfos)
		{
			elementVM.Content = NoteToHtmlContent(dto.Note);

			int downloadErrorsCount = 0;
			// Images are only imported for note elements; for other element types nothing is
			// downloaded and no error is reported.
			if (elementVM.Element is MinuteElementNote noteElement)
			{
				foreach (var uri in dto.Note.ImagesURIs)
				{
					// Each URI gets a fresh picture element. It is linked to the note and saved
					// only after a successful download, so failed downloads leave nothing behind.
					var newPictureElement = new MinuteElementPicture(IdFactory.CreateId(typeof(MinuteElementPicture)), minuteInfos.IdRoot, minuteInfos.SiteMinuteId, minuteInfos.ReportNumber);

					if (await DownloadPicture(uri, dto, newPictureElement))
					{
					    noteElement.Pictures.Add(newPictureElement.Id);
					    await newPictureElement.Save();
					}
					else
					{
					    downloadErrorsCount++;
					}
				}
			}

			if (downloadErrorsCount > 0)
			{
				await NotificationPopup.LaunchNewNotificationAsync(downloadErrorsCount > 1 ? string.Format(Wording.Business.imagesDownloadError, downloadErrorsCount) : Wording.Business.singleImageDownloadError, NotificationMode.Info);
			}
		}
	}
}
