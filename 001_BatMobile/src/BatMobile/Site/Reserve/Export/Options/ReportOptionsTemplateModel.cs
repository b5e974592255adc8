/*
 * A stored export-options template: flags and integer selections for formats, report types,
 * sections, table columns, indicators, sort, filters and custom wordings. It lives in a database
 * table and is exchanged as JSON with the referentiel web service. FormColumns, the filter states
 * and Wordings can't be plain table columns, so each is mirrored by a string blob. BeforeSaving
 * serializes the collections into the blobs, and Initialize rebuilds the collections after
 * loading. JSON sees the collections and ignores the blobs; OnDeserialized then replaces nulls and
 * zero selections.
 */
using BatMobile.Database;
using BatMobile.Export.Options.Template;
using BatMobile.Referentiel;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Referentiel;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Export.Options
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    [Serializable]
    public class ReportOptionsTemplateModel : DocumentBase, IExportOptionsTemplate
    {
        #region properties

        public string Name { get; set; }
        public string ReportName { get; set; }
        public bool Word { get; set; }
        public bool PDF { get; set; }
        public bool CSV { get; set; }
        public bool Full { get; set; }
        public bool Single { get; set; }
        public bool ByCompanies { get; set; }
        public bool ByLots { get; set; }
        public bool ByBiens { get; set; }
        public bool ByGrilles { get; set; }
        public bool ByUsers { get; set; }
        public bool FrontPage { get; set; }
        public bool Intervenants { get; set; }
        public bool Grilles { get; set; }
        public bool Table { get; set; }
        public bool Photos { get; set; }
        public bool PhotosDefectsSubSection { get; set; }
        public bool PhotosCorrectionSubSection { get; set; }
        public bool CommentPhotos { get; set; }
        public bool Plans { get; set; }
        public bool Contacts { get; set; }
        public bool ContactsAuto { get; set; }
        public bool Locataires { get; set; }
        public bool Gestionnaires { get; set; }
        public bool Propritaires { get; set; }
        /// <summary>
        /// Selections stored as ints. SelectedCompression is read back by a plain cast to
        /// Compression. After JSON deserialization, a zero in SelectedPhotosCount or
        /// SelectedCompression is replaced.
        /// </summary>
        public int SelectedSize { get; set; }
        public int SelectedOrientation { get; set; }
        public int SelectedPhotosCount { get; set; }
        public int SelectedCompression { get; set; }
        public int SelectedOrganization { get; set; }
        public int SelectedTableOrientation { get; set; }
        public int SelectedPageBreak { get; set; }
        public int SelectedExtract { get; set; }
        public int SelectedSplitOption { get; set; }

        // Columns
        public bool ColumnChantier { get; set; }
        public bool ColumnModule { get; set; }
        public bool ColumnId { get; set; }
        public bool ColumnPhoto { get; set; }
        public bool ColumnPhotos { get; set; }
        public bool ColumnEtape { get; set; }
        public bool ColumnLot { get; set; }
        /// <summary>
        /// The JsonProperty string is the JSON key, so renaming the C# property is harmless.
        /// Changing the string stops existing JSON from binding to this property.
        /// </summary>
        [JsonProperty("ColumnEntr")]
        public bool ColumnEntreprise { get; set; }
        public bool ColumnLotEntreprise { get; set; }
        public bool ColumnNextContributor { get; set; }
        public bool ColumnPlan { get; set; }
        [JsonProperty("ColumnLoc")]
        public bool ColumnLocalisation { get; set; }
        [JsonProperty("ColumnDescr")]
        public bool ColumnDescription { get; set; }
        [JsonProperty("ColumnObs")]
        public bool ColumnObservation { get; set; }
        public bool ColumnSousTraitantCommentaire { get; set; }
        public bool ColumnComments { get; set; }
        public bool ColumnReminderNumber { get; set; }
        [JsonProperty("ColumnEmett")]
        public bool ColumnEmetteur { get; set; }
        [JsonProperty("ColumnDateC")]
        public bool ColumnDateCreation { get; set; }
        public bool ColumnLastCorrectionDate { get; set; }
        public bool ColumnLastValidationDate { get; set; }
        public bool ColumnLastEditionDate { get; set; }
        public bool ColumnLastEditor { get; set; }
        [JsonProperty("ColumnDateB")]
        public bool ColumnDateButoir { get; set; }
        public bool ColumnEtat { get; set; }
        public bool ColumnSignalement { get; set; }
        /// <summary>
        /// This is the database copy of FormColumns, written by BeforeSaving and read by
        /// Initialize. JSON ignores the blob and the table ignores the list, so each store sees
        /// only one form.
        /// </summary>
        [JsonIgnore]
        [Column("FormColumnsBlob")]
        public string FormColumnsBlob { get; set; }
        [JsonProperty("FormColumns")]
        [Ignore]
        public List<string> FormColumns { get; set; }

        public bool ColumnGrilleReserves { get; set; }
        public bool ColumnPhotoComment { get; set; }
        public bool ColumnComment { get; set; }
        public bool ColumnGrilleAvancement { get; set; }

        // Indicators
        public bool Indicators { get; set; }
        public bool StatsByState { get; set; }
        public bool StatsByEntreprise { get; set; }
        public bool StatsByLot { get; set; }
        public bool StatsByBien { get; set; }
        public bool StatsByChantier { get; set; }
        public bool StateAtDate { get; set; }
        public bool CreatedReserves { get; set; }
        public bool LateReserves { get; set; }
        public bool EvolutionRatio { get; set; }
        public bool Anciennete { get; set; }
        public bool Historique { get; set; }
        public bool Quitus { get; set; }
        public bool Plan { get; set; }

        // Sort
        public string SelectedSort { get; set; }

        // Filters
        [JsonIgnore]
        [Column("SerializableFilterStatesBlob")]
        public string SerializableFilterStatesBlob { get; set; }
        /// <summary>
        /// A protected bridge used only by JSON and the filter blob. The getter flattens
        /// FilterStates into key/value pairs, and the setter rebuilds the dictionary from them.
        /// </summary>
        [JsonProperty("SerializableFilterStates")]
        [Ignore]
        protected List<SerializableObjectDictionary> SerializableFilterStates
        {
            // An empty or null dictionary yields null, not an empty list. For example, {3: true}
            // yields [{Key = 3, Value = true}].
            get => FilterStates == null || FilterStates.Count <= 0
                ? null
                : FilterStates.Select(item => new SerializableObjectDictionary() { Key = item.Key, Value = item.Value }).ToList();
            set
            {
                // Assigning null leaves FilterStates untouched; any other value replaces the
                // dictionary rather than merging into it. Keys pass through Convert.ToInt32, so
                // any numeric key type is accepted. Values are cast to bool, so a non-bool value
                // throws, and a duplicate key makes Add throw.
                if (value != null)
                {
                    FilterStates = new Dictionary<int, bool>();
                    foreach (var item in value)
                    {
                        FilterStates.Add(Convert.ToInt32(item.Key), (bool)item.Value);
                    }
                }
            }
        }
        /// <summary>
        /// The working form of the filters; neither JSON nor the table stores it directly.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public Dictionary<int, bool> FilterStates { get; set; }

        // Custom wordings
        [JsonIgnore]
        [Column("WordingsBlob")]
        public string WordingsBlob { get; set; }
        /// <summary>
        /// Property-level TypeNameHandling.None keeps type metadata out of this dictionary's JSON,
        /// whatever the serializer settings.
        /// </summary>
        [JsonProperty("Wordings", TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public Dictionary<string, string> Wordings { get; set; }

        #endregion properties

        /// <summary>
        /// Leaves every member at its type default: flags false, ints 0 and collections null.
        /// OnDeserialized and Initialize later fill in the collections and replace the zero photos
        /// count and compression.
        /// </summary>
        public ReportOptionsTemplateModel()
        {
        }
        /// <summary>
        /// Defaults for a new template. All three formats and the Full type are on, as are most
        /// sections and the core columns; photos count is 3, compression 1, sort by number. Members
        /// not set here, such as ByUsers, ContactsAuto, Locataires, Historique or
        /// ColumnLotEntreprise, stay false, and Wordings stays null.
        /// </summary>
        public ReportOptionsTemplateModel(string id) : base(id)
        {
            Word = true;
            PDF = true;
            CSV = true;
            Full = true;
            Single = false;
            ByCompanies = false;
            ByLots = false;
            ByBiens = false;
            ByGrilles = false;
            FrontPage = true;
            Intervenants = true;
            Grilles = true;
            Table = true;
            Photos = false;
            // Photos stays false while this is true. Section selection reads
            // PhotosDefectsSubSection and PhotosCorrectionSubSection, not Photos.
            PhotosDefectsSubSection = true;
            PhotosCorrectionSubSection = false;
            CommentPhotos = true;
            Plans = true;
            Contacts = false;
            SelectedSize = 0;
            SelectedOrientation = 0;
            SelectedOrganization = 0;
            SelectedTableOrientation = 0;
            SelectedPageBreak = 0;
            SelectedExtract = 0;
            SelectedSplitOption = 0;
            // These values match the substitutes OnDeserialized uses when it finds 0.
            SelectedCompression = 1;
            SelectedPhotosCount = 3;
            ColumnChantier = false;
            ColumnModule = false;
            ColumnId = true;
            ColumnPhoto = true;
            ColumnEtape = false;
            ColumnLot = true;
            ColumnEntreprise = true;
            ColumnPlan = false;
            ColumnLocalisation = true;
            ColumnDescription = true;
            ColumnObservation = true;
            ColumnSousTraitantCommentaire = false;
            ColumnReminderNumber = false;
            ColumnEmetteur = false;
            ColumnDateCreation = false;
            ColumnLastCorrectionDate = false;
            ColumnLastValidationDate = false;
            ColumnLastEditionDate = false;
            ColumnLastEditor = false;
            ColumnDateButoir = true;
            ColumnEtat = true;
            FormColumns = new List<string>();
            ColumnGrilleReserves = true;
            ColumnPhotoComment = true;
            ColumnComment = true;
            ColumnGrilleAvancement = true;
            SelectedSort = ReserveSort.Num.ToString();
            FilterStates = new Dictionary<int, bool>();
            Indicators = true;
            StatsByEntreprise = true;
            StatsByLot = true;
            StatsByBien = true;
            StatsByChantier = true;
            StatsByState = true;
            StateAtDate = true;
            CreatedReserves = true;
            LateReserves = true;
            EvolutionRatio = true;
            Anciennete = true;
            Quitus = false;
            Plan = true;
        }

        /// <summary>
        /// Runs after JSON deserialization. Zero counts as missing, so an explicit 0 can't survive
        /// a JSON round trip: SelectedCompression 0 becomes 1, and SelectedPhotosCount 0 becomes 3.
        /// FilterStates is still null here only if SerializableFilterStates was absent or null in
        /// the JSON.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            FilterStates = FilterStates ?? new Dictionary<int, bool>();
            SelectedPhotosCount = SelectedPhotosCount == 0 ? 3 : SelectedPhotosCount;
            SelectedCompression = SelectedCompression == 0 ? 1 : SelectedCompression;
            FormColumns = FormColumns ?? new List<string>();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            // The blobs are regenerated from the collections on every save, after the base step,
            // so a value written straight into a blob is overwritten. An empty FilterStates is
            // serialized from null, because SerializableFilterStates returns null when empty.
            FormColumnsBlob = await serializer.SerializeAsync(FormColumns).NoSync();
            SerializableFilterStatesBlob = await serializer.SerializeAsync(SerializableFilterStates).NoSync();
            WordingsBlob = await serializer.SerializeAsync(Wordings).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            // Each collection falls back to an empty one when deserialization yields null, so
            // after Initialize, FormColumns and Wordings are never null.
            var fc = await serializer.DeserializeFromInternalObjectAsync<List<string>>(FormColumnsBlob).NoSync();
            FormColumns = fc ?? new List<string>();
            FilterStates = FilterStates ?? new Dictionary<int, bool>();
            var sfs = await serializer.DeserializeFromInternalObjectAsync<List<SerializableObjectDictionary>>(SerializableFilterStatesBlob).NoSync();
            // The setter always receives a non-null list here, so FilterStates is rebuilt from the
            // blob and is empty when the blob held no filters.
            SerializableFilterStates = sfs ?? new List<SerializableObjectDictionary>();
            var wordings = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(WordingsBlob).NoSync();
            Wordings = wordings ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Combines the /referentielservices/ root with the reportoptions endpoint.
        /// </summary>
        public override string GetWebServiceRelativeURI() => SDK.Utils.UrlBuilder.Combine("/referentielservices/", "reportoptions");

        /// <summary>
        /// Each call creates a new service bound to this instance.
        /// </summary>
        public override DocumentBaseService GetDocumentService() => new ReportOptionsTemplateService(this);

        #region wordings

        /// <summary>
        /// Creates Wordings on first use, since the parameterless constructor leaves it null. A
        /// null, empty or whitespace key is silently ignored, an existing key is overwritten, and
        /// the value may be null.
        /// </summary>
        public void AddWording(string wordingKey, string wordingValue)
        {
            if (Wordings == null)
            {
                Wordings = new Dictionary<string, string>();
            }
            if (!string.IsNullOrWhiteSpace(wordingKey))
            {
                Wordings[wordingKey] = wordingValue;
            }
        }

        #endregion
    }
}
