namespace BatMobile.Site.Audit.Elements
{
    using BatMobile.FormTemplates;
    using BatMobile.FormTemplates.Audit;
    using BatMobile.SDK.Controls.Filters;
    using BatMobile.SDK.Serialization;
    using BatMobile.SDK.Utils;
    using BatMobile.Site.Audit.Elements.Resolver;
    using BatMobile.Site.Audit.FormTemplates;
    using BatMobile.Site.Decoupage.Model;
    using BatMobile.Site.Numerotations;
    using BatMobile.Site.Reserve.Base;
    using BatMobile.Site.Reserve.Position;
    using BatMobile.Skeleton;
    using BatMobile.Skeleton.Model;
    using BatMobile.Skeleton.Save;
    using BatMobile.Skeleton.Synchronization;
    using BatMobile.Utils;
    using global::Humanizer;
    using Newtonsoft.Json;
    using PCLStorage;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using SolbeRia.Annotations;
    using SolbeRia.Forms.Core.Fields;
    using SolbeRia.Forms.Core.Values;
    using SolbeRia.XForms.SDK.Utils;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using static BatMobile.Skeleton.ApplicationServices;

    /// <summary>
    /// Un élement de l'audit/nonconformité/etc
    /// </summary>
    [Serializable]
    public abstract class AuditElementBase : MultiIllustratedDocumentBase, ICommitPropertyFilter, IUniqueNumber, ISiteFormValues, IAncestorChild, IPositionnable2D
    {
        #region Propriétés principales

        /// <summary>
        /// Id du site de l'élément
        /// </summary>
        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }

        /// <summary>
        /// Synchronous lazy lookup by IdRoot. GetRootAsync is the non-blocking form.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public SiteModel Root => LazySerialization.Get<SiteModel>(this.IdRoot);

        /// <summary>
        /// Code du module d'audit
        /// </summary>
        [JsonProperty("AuditModuleId")]
        [Column("AuditModuleId")]
        public string AuditModuleId { get; set; }

        /// <summary>
        /// Id de l'audit contenant l'élément
        /// </summary>
        [JsonProperty("AuditId")]
        [Column("AuditId")]
        public string AuditId { get; set; }

        /// <summary>
        /// Le plan de l'élément d'audit
        /// </summary>
        [JsonProperty("IdPlan")]
        [Column("IdPlan")]
        public string IdPlan { get; set; }

        /// <summary>
        /// Le numéro de l'element
        /// </summary>
        [JsonProperty("Number")]
        [Column("Number")]
        public int Number { get; set; }

        /// <summary>
        /// Le suffixe de l'element
        /// </summary>
        public string Suffixe { get; set; }

        /// <summary>
        /// Etat de l'element
        /// </summary>
        [JsonProperty("StateId")]
        [Column("StateId")]
        public string StateId { get; set; }

        /// <summary>
        /// The id of the template corresponding to this element
        /// </summary>
        [JsonProperty("AuditFormTemplateId")]
        [Column("AuditFormTemplateId")]
        public string AuditFormTemplateId { get; set; }

        /// <summary>
        /// Date de création de l'élément
        /// </summary>
        [JsonProperty("CreationDate")]
        [Column("CreationDate")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Utilisateur ayant créer le document
        /// </summary>
        [JsonProperty("IssuerName")]
        [Column("IssuerName")]
        public string IssuerName { get; set; }

        /// <summary>
        /// Get / Set the X coordinate of the audit point
        /// </summary>
        public double PositionX { get; set; }

        /// <summary>
        /// Get / Set the Y coordinate of the audit point
        /// </summary>
        public double PositionY { get; set; }

        /// <summary>
        /// Get / Set the value of IsOutOfPlan
        /// </summary>
        public bool IsOutOfPlan { get; set; }

        #endregion

        #region FormValues

        /// <summary>
        ///     Key-Value correspondance of the element field values.
        ///     Irrelevant information for the element should not be added to this dictionnary.
        /// </summary>
        [JsonProperty("FormValues", TypeNameHandling = TypeNameHandling.None)]
        protected Dictionary<string, object> _formValues;

        /// <summary>
        /// Database copy of the form values, filled in BeforeSaving and read back in Initialize. It
        /// is excluded from JSON, which carries _formValues directly.
        /// </summary>
        [JsonIgnore]
        [Column("FormValuesBlob")]
        public string FormValuesBlob { get; set; }

        // NOTE : Gestion du FormValues avec interface IDictionary

        /// <summary>
        /// Gets the dictionary of field values.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public IDictionary<string, object> FormValues => _formValues;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public AuditElementBase() { }

        /// <summary>
        ///  Initialize an instance of <see cref="AuditElementBase"/>
        /// </summary>
        public AuditElementBase(string idRoot, string id, int number,
                                string auditModuleId, string auditId, string idPlan, string formTemplateId)
            : base(id)
        {

            IdRoot = idRoot;
            Number = number;
            // New elements start with "*" as their suffix.
            Suffixe = "*";

            // Creation date is stored as local midnight in UTC, so elements created on the same
            // local day share one value.
            CreationDate = DateTools.LocalTodayAtMidnightUtc();
            // Requires a logged-in session, since the issuer is taken from the current user key.
            IssuerName = Session.CurrentUser.UserKey;
            Photos = new List<PieceJointe>();

            AuditModuleId = auditModuleId;
            AuditId = auditId;
            IdPlan = idPlan;
            AuditFormTemplateId = formTemplateId;

            _formValues = new Dictionary<string, object>();
        }

        #endregion

        #region Abstract Methods

        public abstract AuditElementBase Copy();

        public abstract T Accept<T>(IAuditElementResolver<T> resolver);

        public abstract Task SetPositionAsync(Point? position, bool setLocalisation = true);

        public abstract Task<Point> GetPositionAsync();

        public abstract Task<bool> GetIsOutOfPlanAsync();

        public abstract bool GetIsOutOfPlan(PlanModel plan);

        #endregion

        #region Overrides

        /// <summary>
        /// Method called after deserialization.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Handle case where _formValues dictionary is null after deserialization
            this._formValues = this._formValues ?? new Dictionary<string, object>();
        }

        public override string GetWebServiceRelativeURI() => "/auditelements/";

        #endregion

        #region Public Methods

        public Task<SiteModel> GetRootAsync()
        {
            return LazySerialization.GetAsync<SiteModel>(this.IdRoot);
        }

        public Task<PlanModel> GetParentPlanAsync()
        {
            return LazySerialization.GetAsync<PlanModel>(this.IdPlan);
        }

        public string GetAncestorId()
        {
            return IdRoot;
        }

        public async Task<ColorStatus> GetColorStatusAsync()
        {
            var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(AuditFormTemplateId).NoSync();

            // With multi-status templates, the colour follows StateId and falls back to the first
            // status. It is null if the template defines none.
            if (template.AuditStatusType == AuditStatusType.MultiStatus)
            {
                return
                    template.ColorsStatus.FirstOrDefault(cs => cs.Id == StateId)
                    ?? template.ColorsStatus.FirstOrDefault();
            }
            else
                return ColorStatus.GetDefaultColorStatus(template.Color, template.Opacity);
        }


        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            // The blob is written with TypeNameHandling.Auto so value types inside the object
            // dictionary can be restored, while the JSON "FormValues" property is written without
            // type names.
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            this.FormValuesBlob = await serializer.SerializeAsync(this._formValues, customSerializerSettings).NoSync();
        }


        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            // Reading uses the serializer's default settings, not the Auto settings used when
            // writing in BeforeSaving.
            var obj = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, object>>(this.FormValuesBlob, serializer.SerializerSettings).NoSync();
            // A missing or empty blob leaves an empty dictionary rather than null, so FormValues
            // is never null after loading.
            this._formValues = obj ?? new Dictionary<string, object>();
        }


        public virtual IEnumerable<string> GetIgnoredProperties()
        {
            var ignoredProperties = new List<string>();

            // Photos are left out of commit property comparison.
            ignoredProperties.Add(Tools.GetPropertyName(() => Photos));

            return ignoredProperties;
        }

        /// <summary>
        /// Copy values from the given AuditElementBase
        /// </summary>
        /// <param name="toBeCopied"></param>
        public virtual void Copy(AuditElementBase toBeCopied)
        {
            if (toBeCopied == null)
            {
                throw new ArgumentNullException("Null ?! ... Fais un effort quand même");
            }

            // copie des formvalues
            this.StateId = toBeCopied.StateId;
            // Copy transfers only the state and the form values. Identity, position and photos
            // stay as they are.
            this._formValues = Tools.CloneDictionnary(toBeCopied._formValues);
        }


        /// <summary>
        /// Clone the item
        /// </summary>
        /// <param name="src"></param>
        public virtual void Clone(AuditElementBase src)
        {
            this.Id = src.Id;
            this.Revision = src.Revision;
            this.IdRoot = src.IdRoot;
            this.Number = src.Number;
            this.Suffixe = src.Suffixe;
            this.StateId = src.StateId;
            this.AuditModuleId = src.AuditModuleId;
            this.AuditId = src.AuditId;
            this.AuditFormTemplateId = src.AuditFormTemplateId;
            this.IdPlan = src.IdPlan;
            // Photos and attachments are cloned item by item, so the clone does not share lists
            // with the source. src.Photos must not be null.
            this.Photos = src.Photos.Select(pj => pj.Clone()).ToList();
            this.IssuerName = src.IssuerName;
            this.CreationDate = src.CreationDate;

            this.Attachments = src.Attachments.Clone();

            this._formValues = Tools.CloneDictionnary(src._formValues);
        }

        /// <summary>
        /// The resolver picks the concrete subclass instance, then the virtual Clone fills it from
        /// this element.
        /// </summary>
        public AuditElementBase Clone()
        {
            var clone = this.Accept(new AuditElementCloneResolver());
            clone.Clone(this);

            return clone;
        }

        public virtual async Task<bool> CheckEquality(AuditElementBase elementBase)
        {
            // Photos are compared by count only, not by content. The form values are only checked
            // when the cheaper fields already match.
            bool equality = this.AuditFormTemplateId == elementBase.AuditFormTemplateId && this.StateId == elementBase.StateId &&
                this.Photos.Count() == elementBase.Photos.Count();

            if (equality)
                equality = await CheckFormValuesEqualityAsync(elementBase._formValues);

            return equality;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks whether the FormValues of the current element are
        /// equal to the given values.
        /// </summary>
        protected async Task<bool> CheckFormValuesEqualityAsync(Dictionary<string, object> initialValues)
        {
            // The template is loaded on every call, so each comparison awaits the template
            // accessor.
            var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(this.AuditFormTemplateId).NoSync();
            var enabledFields = template.EnabledFields;

            // Only keys matching an enabled field of the template are compared, so values of
            // disabled or unknown fields never affect equality.
            var enabledFormValues = this._formValues.Where(val => enabledFields.Any(f => String.Equals(f.Id, val.Key))).ToList();

            foreach (var element in enabledFormValues)
            {
                bool hasMatchingValue = initialValues.TryGetValue(element.Key, out object matchingValue);

                // If element value is null or element value is not defined in the inital values
                if (((element.Value == null) || (element.Value.Equals(null)) || ((element.Value is string stringValue) && (stringValue == String.Empty))
                    || ((element.Key == "PriorityFieldId") && object.Equals(element.Value, ReservePriority.Average.ToString())) || (element.Value is List<string> valuesList1 && valuesList1.Count == 0))
                    && !hasMatchingValue)
                // If element value is not empty (double empty condition added for the priority field)
                // If element value is different than the value saved in the element formValues or the field is a multi list
                {
                    continue;
                }

                // The element's entry is treated as differing when a non-null scalar value does
                // not equal the initial one, when a list value has no initial entry or an initial
                // list with a different sequence, or when it is null but the initial value is not.
                // A list compared against a non-list initial value is not counted as a difference.
                if (!(element.Value == null ||
                   element.Value.GetType().Equals(typeof(List<string>)) ||
                   element.Value.Equals(matchingValue)) ||
                   (element.Value is List<string> listValue &&
                   (!hasMatchingValue || (matchingValue is List<string> matchingValueList &&
                   !listValue.SequenceEqual(matchingValueList)))) ||
                   (element.Value == null && matchingValue != null))
                {
                    return false;
                }
                // Reset so the pattern variable from TryGetValue carries no value into the next
                // iteration.
                matchingValue = null;
            }

            return true;
        }

        #endregion

    }
}
