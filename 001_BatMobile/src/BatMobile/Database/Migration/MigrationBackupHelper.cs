/*
 * Builds a zip backup of the current user's data directory, adds the cached attachment files of
 * records waiting to be updated, uploads it to the support upload service, and records each step
 * in the MigrationInfo row. ZipAndSendLocalFiles runs zip, save, upload and old-file removal in
 * that order inside a background-mode task, while SendLocalFiles uploads an archive that must
 * already exist. Both mark the migration as finished and save that state in a finally block, even
 * when a step throws. ZipLocalFiles and UploadZip each build the archive path from the username,
 * so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Utils;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using BatMobile.Skeleton;
using BatMobile.Support;
using System.Linq;
using BatMobile.Wording;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Database.Migration
{
    public static class MigrationBackupHelper
    {
        const string folderId = "<support-folder-id>";

        private static async Task UploadZip()
        {
            // Must match the zipPath built in ZipLocalFiles: a user named "u1" gives
            // "u1_data_backup.zip" in the app data directory.
            var pathUser = Session.CurrentUser.Username + "_data_backup.zip";
            var pathToSend = Path.Combine(PathFactoryBase.CurrentAppDataDirectory, pathUser);
            try
            {
                await SupportUploadService.TryUploadFile(pathToSend, folderId, "", 0);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task ZipAndSendLocalFiles()
        {
            // Loaded before the background work so the finally block can still save it when that
            // work throws.
            var migrationInfo = await LazySerialization.GetOrCreateAsync<MigrationInfo>(MigrationInfo.MigrationInfoId);

            try
            {
                await DependencyService.Get<SDK.Utils.IBackgroundTask>().RunCodeInBackgroundMode(async () =>
                {
                    await ZipLocalFiles();

                    // Saved straight after the archive exists so the flag persists even if the
                    // upload then fails; IsZipSent is only set in memory and reaches storage
                    // through the save in finally.
                    migrationInfo.IsZipCreated = true;
                    await migrationInfo.SaveForImport();

                    await UploadZip();

                    migrationInfo.IsZipSent = true;

                    await MigrationViewModel.RemoveOldFiles();
                });
            }
            finally
            {
                // Runs on success and on failure alike; HasMigrationSucceeded and
                // HasMigrationFailed are not touched here.
                migrationInfo.IsMigrationFinished = true;
                await migrationInfo.SaveForImport();
            }
        }

        /// <summary>
        /// Skips ZipLocalFiles, so the archive from an earlier zip run has to be present at the
        /// UploadZip path.
        /// </summary>
        public static async Task SendLocalFiles()
        {
            var migrationInfo = await LazySerialization.GetOrCreateAsync<MigrationInfo>(MigrationInfo.MigrationInfoId);

            try
            {
                await DependencyService.Get<SDK.Utils.IBackgroundTask>().RunCodeInBackgroundMode(async () =>
                {
                    await UploadZip();

                    migrationInfo.IsZipSent = true;

                    await MigrationViewModel.RemoveOldFiles();
                });
            }
            finally
            {
                migrationInfo.IsMigrationFinished = true;
                await migrationInfo.SaveForImport();
            }
        }

        public static async Task ZipLocalFiles()
        {
            try
            {
                if (Session.CurrentUser != null)
                {
                    await NotificationPopup.LaunchNewNotificationAsync(Business.retrieveDataInProgress, NotificationMode.Info, 4000);

                    string sourcePath = PathFactoryBase.UserDirectory;
                    string zipPath = Path.Combine(PathFactoryBase.CurrentAppDataDirectory, Session.CurrentUser.Username + "_data_backup.zip");

                    // ZipFile.CreateFromDirectory throws when the destination already exists, so a
                    // previous backup is removed first.
                    if (await IOHelper.CheckFileExists(zipPath))
                    {
                        await IOHelper.DeleteFile(zipPath);
                    }

                    // Compression and JSON parsing run on a worker thread instead of the caller's.
                    await Task.Run(() =>
                    {
                        // The last argument leaves out the base folder, so entry names are
                        // relative to the user directory.
                        ZipFile.CreateFromDirectory(sourcePath, zipPath, CompressionLevel.Optimal, false);

                        using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Update))
                        {
                            // Attachments are gathered first and added after the loop because
                            // adding entries while enumerating archive.Entries would break the
                            // enumeration.
                            var filesToAdd = new Dictionary<string, string>();
                            var serializer = new JsonSerializer();
                            foreach (var entry in archive.Entries)
                            {
                                // Only entries whose names start with these two prefixes are read
                                // as JSON; all other files stay in the zip unchanged.
                                if (entry.Name.StartsWith("ReserveBTPModel") || entry.Name.StartsWith("ReserveGdcModel"))
                                {
                                    using (var streamReader = new StreamReader(entry.Open()))
                                    using (JsonReader reader = new JsonTextReader(streamReader))
                                    {
                                        var rootObject = serializer.Deserialize<JObject>(reader);
                                        // Only records whose action_flag is "ToUpdate" contribute
                                        // attachments.
                                        if (rootObject["action_flag"].Value<string>() == "ToUpdate")
                                        {

                                            //Get the list of media ids
                                            var Attachments = (JObject)rootObject["attachments"];
                                            if (Attachments != null)
                                            {
                                                var SerializableStubs = Attachments["SerializableStubs"];

                                                if (SerializableStubs != null)
                                                {
                                                    var jArray = SerializableStubs as JArray;
                                                    if (jArray != null && jArray.Count > 0)
                                                    {
                                                        foreach (var item in jArray.Children().Where(item => item["Value"]["ActionFlag"].ToString() == "ToUpdate"))
                                                        {
                                                            // The cached file name joins the record _id and the
                                                            // stub FileName: _id "42" and FileName "photo.jpg"
                                                            // read "42_attachment_photo.jpg" from the cache
                                                            // directory and store it as entry "photo.jpg".
                                                            var fileName = $@"{rootObject["_id"].ToString()}_attachment_{item["Value"]["FileName"].ToString()}";
                                                            //Path of the attachment file represented by the entry (not the database entry)
                                                            var filePath = Path.Combine(PathFactoryBase.CacheDirectory, fileName);

                                                            // The key becomes the entry name inside the zip. A
                                                            // later stub with the same FileName replaces the
                                                            // earlier one instead of making the backup fail.
                                                            filesToAdd[item["Value"]["FileName"].ToString()] = filePath;

                                                        }

                                                    }
                                                }
                                            }

                                        }

                                    }
                                }
                            }
                            foreach (var fileInfo in filesToAdd)
                            {
                                // Attachments are written at the archive root under their
                                // FileName.
                                archive.CreateEntryFromFile(fileInfo.Value, fileInfo.Key);
                            }
                        }
                    });
                }
                else
                {
                    // With no user signed in nothing is zipped; this exception goes through the
                    // catch below, which shows the failure notification and rethrows it.
                    throw new Exception("User not connected");
                }
            }
            catch (Exception ex)
            {
                await NotificationPopup.LaunchNewNotificationAsync(Business.retrieveError, NotificationMode.Failure, -1);

                throw ex;
            }
        }
    }
}
