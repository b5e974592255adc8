/*
 * Chooses the reminder email template for the current translator language. Candidate ids run from
 * most to least specific and are looked up in order through LazySerialization. The first stored
 * template that exists and is enabled is returned; if none is, the built-in default with
 * wording-based subject and body is used.
 */
using System.Globalization;
using BatMobile.Skeleton.Save;
using System.Threading.Tasks;
using BatMobile.SDK.Loc;
using System.Collections.Generic;
using BatMobile.Wording;

namespace BatMobile.SDK.Utils.Email {
    public static class EmailTemplateHelper {
        static EmailTemplate DefaultRelanceTemplate => new EmailTemplate {
            Id = GetTemplateLocalizedId(RelanceEmailTemplateId),
            SubjectTemplate = EmailTemplates.relanceEmailDefaultTemplateSubject,
            BodyTemplate = EmailTemplates.relanceEmailDefaultTemplateBody
        };

        public static string RelanceEmailTemplateId => "email_relance_template";
            
        static async Task<EmailTemplate> GetTemplateAsync(string templateId, EmailTemplate defaultTemplate) {
            IEnumerable<string> templateIds = GetTemplateLocalizedIds(templateId);

            foreach(string currentId in templateIds) {
                EmailTemplate template = await LazySerialization.GetAsync<EmailTemplate>(currentId);
                if (template != null && template.IsEnabled) {
                    return template;
                }
            }

            return defaultTemplate;
        }

        static IEnumerable<string> GetTemplateLocalizedIds(string templateId) {
            CultureInfo culture = new CultureInfo(Translator.Language);
            // The neutral "fr" is mapped to "fr-FR". For "fr" the ids are
            // "email_relance_template.fr-FR", then ".fr", then the bare id; for "en-GB" they are
            // ".en-GB", ".en", then the bare id.
            string specificCulture = culture.Name == "fr" ? "fr-FR" : culture.Name;
            return new List<string> {
                templateId + "." + specificCulture, 
                templateId + "." + culture.TwoLetterISOLanguageName, 
                templateId ?? ""
            };
        }

        /// <summary>
        /// Unlike the lookup ids, this uses the culture name as is, so for "fr" the default
        /// template's Id ends in ".fr".
        /// </summary>
        static string GetTemplateLocalizedId(string id) => id + "." + new CultureInfo(Translator.Language).Name;

        public static Task<EmailTemplate> GetRelanceEmailTemplateAsync() {
            return GetTemplateAsync(RelanceEmailTemplateId, DefaultRelanceTemplate);
        }
    }
}
