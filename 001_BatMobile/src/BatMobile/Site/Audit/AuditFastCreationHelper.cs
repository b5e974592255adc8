/*
 * Remembers on the parent site what a just-created audit element used, so that the next creation
 * in the same site can start from it. The template id is always stored once the template is found.
 * The element itself is stored as the source for due date, step and location when the template
 * enables that field and the factory returns the matching helper. AuditAccessService reads these
 * back when it creates an element. No save happens here.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Infos;
using BatMobile.Utils;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.Values;

// Used to avoid to reinit fields once audit is created consecutively in a site
namespace BatMobile.Site.Audit
{
	public static class AuditFastCreationHelper
	{
		public static async Task SaveLastCreatedElementValuesAsync(AuditElementBase element)
		{
			AuditFormTemplate? template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(element.AuditFormTemplateId);

			// An unknown template leaves all remembered values untouched, including the last
			// template id.
			if (template != null)
			{
				var parentSite = await element.GetRootAsync().NoSync();
				var siteFastCreationValues = parentSite.SiteFastCreationAuditElements;

				// Remember settings
				siteFastCreationValues.LastFormTemplateId = template.Id;
				if (template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "DateButoirFieldId")) is {} dateButoirField &&  ValueHelperFactory.GetHelper(dateButoirField) is DateButoirValueHelper dateButoirValueHelper)
				{
					// Stores the element reference rather than the field value, so a later
					// creation reads whatever value that element holds at that time.
					siteFastCreationValues.LastElementWithDateButoir = element;
				}

				if (template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "EtapeFieldId")) is {} etapeField && ValueHelperFactory.GetHelper(etapeField) is EtapeValueHelper etapeValueHelper)
				{
					siteFastCreationValues.LastElementWithEtape = element;
				}

				if (template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "LocalisationFieldId")) is { } localisationField && ValueHelperFactory.GetHelper(localisationField) is LocalisationValueHelper localisationValueHelper)
				{
					siteFastCreationValues.LastElementWithLocalisation = element;
				}
			}
		}
	}
}
