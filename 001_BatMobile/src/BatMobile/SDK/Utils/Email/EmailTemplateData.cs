/*
 * Builds tag-to-value dictionaries that fill the placeholders of reminder emails about reserves.
 * GetRelanceDataAsync calls GetAllReserveDataAsync for each reserve, which merges form-field data
 * from GetReserveDataAsync with plan, contact and zone data from GetPlanDataAsync. Every merge
 * goes through Concat, which keeps the first value stored for a key, so the order of the Concat
 * calls decides which source wins. The result holds a list with one dictionary per reserve, plus
 * the site tags and the first reserve's tags at top level.
 */
using System.Threading.Tasks;
using BatMobile.Referentiel;
using BatMobile.Site;
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Infos;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton.Model;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Modules;
using BatMobile.Wording;


namespace BatMobile.SDK.Utils.Email {
    public class EmailTemplateData : Dictionary<string, object> {
        /// <summary>
        /// Each tag name is read from the EmailTemplates wording strings and is used as a key in
        /// these dictionaries.
        /// </summary>
        public static string EmailTagFieldIdPrefix => EmailTemplates.emailTagFieldIdPrefix;
        public static string EmailTagOperation => EmailTemplates.emailTagOperation;
        public static string EmailTagReunionName => EmailTemplates.emailTagReunionName;
        public static string EmailTagReportNumber => EmailTemplates.emailTagReportNumber;
        public static string EmailTagDate => EmailTemplates.emailTagDate;
        public static string EmailTagReserveNumber => EmailTemplates.emailTagReserveNumber;
        public static string EmailTagReserveObservationsST => EmailTemplates.emailTagObservationsST;
        public static string EmailTagIntitule => EmailTemplates.emailTagIntitule;
        public static string EmailTagChantierAddress => EmailTemplates.emailTagChantierAddress;
        public static string EmailTagEtape => EmailTemplates.emailTagEtape;
        public static string EmailTagLocation => EmailTemplates.emailTagLocation;
        public static string EmailTagDeadlineDate => EmailTemplates.emailTagDeadlineDate;
        public static string EmailTagObservations => EmailTemplates.emailTagObservations;
        public static string EmailTagIsObvobex => EmailTemplates.emailTagIsObvobex;
        public static string EmailTagApartmentNumber => EmailTemplates.emailTagApartmentNumber;
        public static string EmailTagContactLocataires => EmailTemplates.emailTagContactLocataires;
        public static string EmailTagContactGestionnaires => EmailTemplates.emailTagContactGestionnaires;
        public static string EmailTagContactProprietaires => EmailTemplates.emailTagContactProprietaires;
        public static string EmailTagContactId => EmailTemplates.emailTagContactId;
        public static string EmailTagContactEmail => EmailTemplates.emailTagContactEmail;
        public static string EmailTagContactPhone => EmailTemplates.emailTagContactPhone;
        public static string EmailTagGroupChantier => EmailTemplates.emailTagGroupChantier;
        public static string EmailTagGroupReunion => EmailTemplates.emailTagGroupReunion;
        public static string EmailTagGroupReserve => EmailTemplates.emailTagGroupReserve;
        public static string EmailTagReserveList => EmailTemplates.emailTagReserveList;
        public static string EmailTagZonePlan => EmailTemplates.emailTagZonePlanPath;

        /// <summary>
        /// Mutates and returns this, so calls can be chained, and existing keys always win.
        /// Example: {A:1}.Concat({A:2, B:3}) gives {A:1, B:3}.
        /// </summary>
        public EmailTemplateData Concat(EmailTemplateData newData) {
            foreach (KeyValuePair<string, object> pair in newData) {
                if(!ContainsKey(pair.Key))
                    Add(pair.Key, pair.Value);
            }

            return this;
        }
    }

    public static class EmailTemplateDataHelper {
        /// <summary>
        /// A null Name becomes an empty string, but Address is read without a null check, so
        /// siteInfos.Address must be set.
        /// </summary>
        static EmailTemplateData GetSiteData(SiteInfosModel siteInfos) {
            return new EmailTemplateData {
                {EmailTemplateData.EmailTagOperation, siteInfos.Name ?? string.Empty},
                {EmailTemplateData.EmailTagChantierAddress, siteInfos.Address.Resume},
            };
        }

        static async Task<EmailTemplateData> GetPlanDataAsync(ReserveModelBase reserve, PlanModel plan = null) {
            if (plan != null) {
                PlanInfos planInfos = await plan.GetPlanInfosAsync();
                var site = await plan.GetSiteAsync();
                // Groups the plan's contacts by ContactStatus, turning each contact into its own
                // small dictionary with identity, email and phone tags.
                var contacts = planInfos.GetAllContacts().Select(kv => (kv.Key, kv.Value.Select(contact => new EmailTemplateData{
                    {EmailTemplateData.EmailTagContactId, contact.Identite},
                    {EmailTemplateData.EmailTagContactEmail, contact.Email},
                    {EmailTemplateData.EmailTagContactPhone, contact.Telephone},
                }))).ToDictionary(t => t.Key, t => t.Item2.ToList());
                // A status with no contacts gets an empty list, so all three contact tags are
                // always present when a plan exists.
                var locataires = contacts.ContainsKey(ContactStatus.Locataire) ? contacts[ContactStatus.Locataire] : new List<EmailTemplateData>();
                var gestionnaire = contacts.ContainsKey(ContactStatus.Gestionnaire) ? contacts[ContactStatus.Gestionnaire] : new List<EmailTemplateData>();
                var proprietaire = contacts.ContainsKey(ContactStatus.Proprietaire) ? contacts[ContactStatus.Proprietaire] : new List<EmailTemplateData>();
                // Walks up from the plan, putting each ancestor's label in front with " / ". The
                // walk stops when there is no predecessor or when it reaches the site's root zone,
                // whose label is left out. Example: root > Building A > Floor 2 > plan "Lot 12"
                // gives "Building A / Floor 2 / Lot 12".
                var zonePlanPath = plan.Label;
                PartBaseModel currentSection = plan;
                while(true) {
                    var predecessor = await currentSection.GetPredecessorAsync();
                    if (predecessor == null) {
                        break;
                    }
                    if (predecessor is ZoneModel zone && zone.Id.Equals(site.RootZoneId)) {
                        break;
                    }
                    zonePlanPath = predecessor.Label + " / " + zonePlanPath;
                    currentSection = predecessor;
                }

                return new EmailTemplateData {
                    {EmailTemplateData.EmailTagIsObvobex, reserve.GetModule() == ApplicationModule.OBVOBEX},
                    {EmailTemplateData.EmailTagApartmentNumber, planInfos.BienNumber},
                    {EmailTemplateData.EmailTagContactGestionnaires, gestionnaire.ToList()},
                    {EmailTemplateData.EmailTagContactProprietaires, proprietaire.ToList()},
                    {EmailTemplateData.EmailTagContactLocataires, locataires.ToList()},
                    {EmailTemplateData.EmailTagZonePlan, zonePlanPath},
                };
            }

            // With no plan, only the OBVOBEX flag is set, to false. Contact, apartment and zone tags
            // are absent.
            return new EmailTemplateData {
                {EmailTemplateData.EmailTagIsObvobex, false},
            };
        }

        /// <summary>
        /// The reserve's number and subcontractor comment come first, then one entry per enabled
        /// known field of the current reserve form, keyed by the prefix plus field Id. Add throws
        /// on a duplicate key, so these keys must be distinct.
        /// </summary>
        static async Task<EmailTemplateData> GetReserveDataAsync(ReserveModelBase reserve) {
            EmailTemplateData data = new EmailTemplateData {
                {EmailTemplateData.EmailTagReserveNumber, reserve.Number},
                {EmailTemplateData.EmailTagReserveObservationsST, reserve.SousTraitantCommentaire},
            };
            
            // Values from reserve form
            IFormTemplate formTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
            foreach (IField field in formTemplate.KnownEnabledFields()) {
                IReserveFieldValueHelper helper = ReserveValueHelperFactory.GetHelper(field);
                data.Add(EmailTemplateData.EmailTagFieldIdPrefix + field.Id, helper.ValueToString(reserve));
            }
            return data;
        }
        
        /// <summary>
        /// Only a ReserveOprModel can have a plan, and only when its parent project is a PlanModel;
        /// otherwise GetPlanDataAsync receives null. Reserve tags are merged first, so they win
        /// over plan tags.
        /// </summary>
        static async Task<EmailTemplateData> GetAllReserveDataAsync(ReserveModelBase reserve) {
            ReserveOprModel reserveOpr = reserve as ReserveOprModel;
            PlanModel plan = reserveOpr != null ? await reserveOpr.GetParentProjectAsync() as PlanModel : null;
            return
                (await GetReserveDataAsync(reserve))
                .Concat(await GetPlanDataAsync(reserve, plan));
        }

        /// <summary>
        /// reserves must contain at least one item: with none, FirstOrDefault passes null and
        /// reading the reserve's fields fails. The sequence is enumerated twice, by FirstOrDefault
        /// and by Skip.
        /// </summary>
        public static async Task<EmailTemplateData> GetRelanceDataAsync(
            SiteInfosModel siteInfos, 
            IEnumerable<ReserveModelBase> reserves) {
            
            List<EmailTemplateData> reservesData = new List<EmailTemplateData>();
            
                
            var firstReserveData = await GetAllReserveDataAsync(reserves.FirstOrDefault());
            reservesData.Add(firstReserveData);
            
            // Each remaining reserve gets its own data plus the site tags.
            foreach (ReserveModelBase reserve in reserves.Skip(1).ToList()) {
                EmailTemplateData data = 
                    (await GetAllReserveDataAsync(reserve))
                    .Concat(GetSiteData(siteInfos));
                reservesData.Add(data);
            }
            
            // The reserve list goes in first, then the site tags, then the first reserve's tags
            // for any key not already present. A template can therefore use the first reserve's
            // tags directly, without looping over the list.
            return new EmailTemplateData {
                {EmailTemplateData.EmailTagReserveList, reservesData}
            }
                .Concat(GetSiteData(siteInfos))
                .Concat(firstReserveData);
        }
    }
}
