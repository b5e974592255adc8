/*
 * Represents a stored e-mail template document with subject and body template strings, an enabled
 * flag and two language settings. The two-argument constructor runs the parameterless one first
 * and then overwrites both template strings.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using System;

namespace BatMobile.SDK.Utils.Email
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class EmailTemplate : DocumentBase
    {
        public bool IsEnabled { get; set; }

        public TemplatingLanguage TemplatingLanguage { get; set; }

        public TemplateLanguage TemplateLanguage { get; set; }

        public string SubjectTemplate { get; set; }

        public string BodyTemplate { get; set; }

        public EmailTemplate()
        {
            // New templates start enabled, with empty rather than null subject and body strings.
            IsEnabled = true;
            SubjectTemplate = string.Empty;
            BodyTemplate = string.Empty;
        }

        /// <summary>
        /// Chaining to this() keeps IsEnabled true, and a null argument is stored as given.
        /// </summary>
        public EmailTemplate(string subjectTemplate, string bodyTemplate) : this()
        {
            SubjectTemplate = subjectTemplate;
            BodyTemplate = bodyTemplate;
        }
    }
}
