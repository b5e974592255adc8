/*
 * Loads release notes for a given version and language from a JSON file embedded in this assembly,
 * deserializing it with Json.NET inside a thread-pool task; it returns null when the version is
 * null or empty, or when no matching resource exists.
 */
using SolbeRia.XForms.SDK.Controls.ReleaseNotes;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public static class ReleaseReader
    {
        #region Constants

        /// <summary>
        /// Resource name prefix; the full name appends the version, an underscore, the language and
        /// .json, e.g. version 2.1 and lang en give
        /// BatMobile.ReleaseNotes.ReleaseNotes_2.1_en.json.
        /// </summary>
        private const string ReleaseFilePath = "BatMobile.ReleaseNotes.ReleaseNotes_";

        #endregion

        #region Public methods

        public static async Task<SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseNotes> GetReleaseNotesAsync(string version, string lang)
        {
            SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseNotes notes = null;
            if (!string.IsNullOrEmpty(version))
            {
                await Task.Run(async () =>
                {
                    var assembly = typeof(ReleaseReader).GetTypeInfo().Assembly;
                    using (Stream stream = assembly.GetManifestResourceStream(ReleaseFilePath + version + "_" + lang + ".json"))
                    {
                        // GetManifestResourceStream returns null when no resource has that name,
                        // so notes stays null.
                        if (stream != null)
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var tr = await reader.ReadToEndAsync();
                                notes = JsonConvert.DeserializeObject<SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseNotes>(tr);

                            }
                        }
                    }
                });
            }
            return notes;
        }

        #endregion
    }
}
