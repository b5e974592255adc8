/*
 * Uploads a file to, or downloads one from, support storage over HTTP with Basic authentication,
 * retrying until the transfer succeeds. The Try methods share one _isTrying flag, so an upload and
 * a download never run at the same time. A second call made while the flag is set does nothing. If
 * the device is offline, they notify the user and block a thread-pool thread until
 * ConnectionHelper_ConnectionChanged sets _hasConnection. Cancellations, which include HttpClient
 * timeouts, and WebExceptions are retried every 5 seconds with an incremented try count. Any other
 * error shows a failure notification and is rethrown.
 */
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils;
using BatMobile.Wording;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Support
{
	public static class SupportUploadService
	{
		/// <summary>
		/// The URL is read from settings on every access, so a settings change takes effect on the
		/// next request.
		/// </summary>
		public static string _uploadBaseUrl => AppSettingsManager.Settings[AppSetting.SupportUploadUrl, ""];
		public static string _downloadBaseUrl => AppSettingsManager.Settings[AppSetting.SupportDownloadUrl, ""];

		static bool _hasConnection = false;
		static bool _isTrying = false;
		public static bool IsTrying => _isTrying;

		private static void ConnectionHelper_ConnectionChanged(object sender, EventArgs e)
		{
			// Only events carrying ConnectionChangedEventArgs update the flag; other event args
			// are ignored.
			if (e is SolbeRia.XForms.SDK.Services.ConnectionChangedEventArgs args)
			{
				_hasConnection = args.HasInternetConnection;
			}
		}

		public static async Task TryUploadFile(string filePath, string cloudFolderId, string fileName = "", int tryCount = 0)
		{
			if (!_isTrying)
			{
				_isTrying = true;

				_hasConnection = Skeleton.ApplicationServices.ConnectionHelper.HasInternetConnection;
				// Removing the handler before adding it keeps it from being attached twice across
				// repeated calls.
				Skeleton.ApplicationServices.ConnectionHelper.ConnectionChanged -= ConnectionHelper_ConnectionChanged;
				Skeleton.ApplicationServices.ConnectionHelper.ConnectionChanged += ConnectionHelper_ConnectionChanged;

				if (!_hasConnection)
				{
					MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.waitForInternetConnection, NotificationMode.Info, 4000));
					await Task.Run(() =>
					{
						// SpinUntil polls the shared flag, which only the connection event handler
						// can set to true.
						SpinWait.SpinUntil(() => _hasConnection);
					});
				}

				string name = string.IsNullOrEmpty(fileName) || string.IsNullOrWhiteSpace(fileName) ? Path.GetFileNameWithoutExtension(filePath) : fileName;

				try
				{
					// Example: with name "42_databases", the first attempt uploads
					// "42_databases0.zip" and the first retry uploads "42_databases1.zip".
					await UploadFile(filePath, cloudFolderId, name + tryCount.ToString());

					MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync(Business.uploadDataUserOver, NotificationMode.Success));
					_isTrying = false;
					Skeleton.ApplicationServices.ConnectionHelper.ConnectionChanged -= ConnectionHelper_ConnectionChanged;
				}
				catch (Exception e)
				{
					// The flag is cleared before the retry so that the recursive call passes the
					// guard at the top.
					_isTrying = false;

					if (e is OperationCanceledException || e is WebException)
					{
						await Task.Delay(5000);
						tryCount++;
						// The resolved name is passed on, so the attempt number replaces the
						// earlier one rather than piling up.
						await TryUploadFile(filePath, cloudFolderId, name, tryCount);
					}
					else
					{
						MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync(Business.uploadDataUserError, NotificationMode.Failure));
						throw;
					}
				}
			}
		}

		public static async Task UploadFile(string filePath, string cloudFolderId, string fileName = "")
		{
			try
			{
				string name = string.IsNullOrEmpty(fileName) || string.IsNullOrWhiteSpace(fileName) ? Path.GetFileNameWithoutExtension(filePath) : fileName;
				string extension = Path.GetExtension(filePath);

				// Requires a signed-in user and an existing file; otherwise the generic exception
				// below is not retried by TryUploadFile.
				if (Skeleton.ApplicationServices.Session?.CurrentUser != null && await IOHelper.CheckFileExists(filePath))
				{
					await NotificationPopup.LaunchNewNotificationAsync(Business.uploadUserDataInProgress, NotificationMode.Info, 4000);

					var httpMessageHandlerHelper = DependencyService.Get<IHttpMessageHandlerHelper>();
					using (var client = new HttpClient(httpMessageHandlerHelper.GetHandler()))
					using (var dbStream = File.Open(filePath, FileMode.Open))
					using (var storageStream = new MemoryStream())
					{
						// The folder identifier is the Basic username, followed by an empty
						// password.
						string authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(cloudFolderId + ":"));
						client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authInfo);
						client.Timeout = TimeSpan.FromMinutes(10);
						// Chunked encoding lets the file stream be sent without setting a
						// Content-Length.
						client.DefaultRequestHeaders.TransferEncodingChunked = true;

						HttpContent content = new StreamContent(dbStream);

						// The target is the base URL followed by the name and the file's original
						// extension.
						using (var response = await client.PutAsync(_uploadBaseUrl + name + extension, content))
						{
							response.EnsureSuccessStatusCode();
						}
					}
				}
				else
				{
					throw new Exception("Incorrect file path");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public static async Task<string> TryDownloadFile(string filePath, string cloudUsername, string cloudPassword, int tryCount = 0)
		{
			if (_isTrying)
			{
				// A null result means another transfer already holds the flag; no download was
				// attempted.
				return null;
			}
			_isTrying = true;

			_hasConnection = Skeleton.ApplicationServices.ConnectionHelper.HasInternetConnection;
			Skeleton.ApplicationServices.ConnectionHelper.ConnectionChanged += ConnectionHelper_ConnectionChanged;

			if (!_hasConnection)
			{
				MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.waitForInternetConnection, NotificationMode.Info, 4000));
				await Task.Run(() =>
				{
					SpinWait.SpinUntil(() => _hasConnection);
				});
			}

			try
			{
				var result = await DownloadFileAsync(filePath, cloudUsername, cloudPassword);

				MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync("Téléchargement terminé", NotificationMode.Success));
				_isTrying = false;
				Skeleton.ApplicationServices.ConnectionHelper.ConnectionChanged -= ConnectionHelper_ConnectionChanged;

				return result;
			}
			catch (Exception e)
			{
				_isTrying = false;

				if (e is OperationCanceledException || e is WebException)
				{
					await Task.Delay(5000);
					tryCount++;
					// Each retry's result is returned up through the chain of recursive calls.
					return await TryDownloadFile(filePath, cloudUsername, cloudPassword, tryCount);
				}
				else
				{
					MainThread.BeginInvokeOnMainThread(() => NotificationPopup.LaunchNewNotificationAsync("Impossible de télécharger la base de données", NotificationMode.Failure));
					throw;
				}
			}
		}

		public static async Task<string> DownloadFileAsync(string filePath, string cloudUsername, string cloudPassword)
		{
			string remoteUri = _downloadBaseUrl + filePath;

			await NotificationPopup.LaunchNewNotificationAsync("Starting download", NotificationMode.Info, 4000);

			var httpMessageHandlerHelper = DependencyService.Get<IHttpMessageHandlerHelper>();
			using (var client = new HttpClient(httpMessageHandlerHelper.GetHandler()))
			{
				// Unlike the upload, both a username and a password are sent.
				string authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(cloudUsername + ":" + cloudPassword));
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authInfo);
				client.Timeout = TimeSpan.FromMinutes(10);
				client.DefaultRequestHeaders.TransferEncodingChunked = true;

				using (var response = await client.GetAsync(remoteUri))
				{
					response.EnsureSuccessStatusCode();
					using (var stream = await response.Content.ReadAsStreamAsync())
					{
						// The response body is saved as database.db3 through IOHelper, and the
						// string it returns is the result of the download.
						return await IOHelper.SaveFileToTemp(stream, "database.db3");
					}
				}
			}
		}
	}
}
