/*
 * Stores a reusable set of site-minute report export choices: output flags, section and note
 * toggles, image compression, and six lists of export tags naming the columns to include. Each
 * list has a twin string column. JSON sees only the list and SQLite only the blob, so BeforeSaving
 * must turn the lists into blobs before the row is stored, and Initialize rebuilds the lists from
 * the blobs after loading. The second namespace maps the option enums to localized labels and
 * export tags. It also wraps each enum value in a small view model whose ToString returns that
 * label.
 */
namespace BatMobile.Site.CompteRendu.Export
{
    using BatMobile.Database;
    using BatMobile.Export.Jobs;
    using BatMobile.Export.Options;
    using BatMobile.Export.Options.Template;
    using BatMobile.Referentiel;
    using BatMobile.SDK.Serialization;
    using BatMobile.SDK.Utils;
    using BatMobile.Site.CompteRendu.Export.Options;
    using BatMobile.Skeleton.Model;
    using BatMobile.Utils;
    using Newtonsoft.Json;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;

    /// <summary>
    /// Stored in a standard table and marked as referentiel data; GetWebServiceRelativeURI gives
    /// its remote path.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    public class SiteMinuteReportOptionsTemplate : DocumentBase, IExportOptionsTemplate
    {
        public string Name { get; set; }
        public bool Word { get; set; }
        public bool PDF { get; set; }
        public bool Full { get; set; }
        public bool ByCompanies { get; set; }
        public bool ByLot { get; set; }
        public bool PageBreak { get; set; }
        public bool EmptySections { get; set; }
        public bool FrontPage { get; set; }
        public bool NextMinute { get; set; }
        public bool Presences { get; set; }
        public bool GeneralNotes { get; set; }
        public bool RolesNotes { get; set; }
        public bool LotsNotes { get; set; }
        public bool AttachmentsNotes { get; set; }
        /// <summary>
        /// Set to Compression.Default by the id constructor; the parameterless constructor leaves
        /// the enum's zero value.
        /// </summary>
        public Compression ImageCompression { get; set; }
        public bool ToDoNotes { get; set; }
        public bool InProgressNotes { get; set; }
        public bool DoneNotes { get; set; }
        public bool Notes { get; set; }

        /// <summary>
        /// Holds the serialized RolesPresencesColumnOptions for the database; JsonIgnore keeps it
        /// out of JSON. Each of the six Blob/list pairs below follows this pattern.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(RolesPresencesColumnOptionsBlob))]
        public string RolesPresencesColumnOptionsBlob { get; set; }
        /// <summary>
        /// The live list: serialized to JSON under its own name, but skipped by SQLite through
        /// Ignore, so on the database path it survives only through its blob.
        /// </summary>
        [JsonProperty(nameof(RolesPresencesColumnOptions))]
        [Ignore]
        public List<string> RolesPresencesColumnOptions { get; set; }
        [JsonIgnore]
        [Column(nameof(LotsPresencesColumnOptionsBlob))]
        public string LotsPresencesColumnOptionsBlob { get; set; }
        [JsonProperty(nameof(LotsPresencesColumnOptions))]
        [Ignore]
        public List<string> LotsPresencesColumnOptions { get; set; }
        [JsonIgnore]
        [Column(nameof(GeneralNotesColumnOptionsBlob))]
        public string GeneralNotesColumnOptionsBlob { get; set; }
        [JsonProperty(nameof(GeneralNotesColumnOptions))]
        [Ignore]
        public List<string> GeneralNotesColumnOptions { get; set; }
        [JsonIgnore]
        [Column(nameof(RolesNotesColumnOptionsBlob))]
        public string RolesNotesColumnOptionsBlob { get; set; }
        [JsonProperty(nameof(RolesNotesColumnOptions))]
        [Ignore]
        public List<string> RolesNotesColumnOptions { get; set; }
        [JsonIgnore]
        [Column(nameof(LotsNotesColumnOptionsBlob))]
        public string LotsNotesColumnOptionsBlob { get; set; }
        [JsonProperty(nameof(LotsNotesColumnOptions))]
        [Ignore]
        public List<string> LotsNotesColumnOptions { get; set; }
        [JsonIgnore]
        [Column(nameof(AttachmentsNotesColumnOptionsBlob))]
        public string AttachmentsNotesColumnOptionsBlob { get; set; }
        [JsonProperty(nameof(AttachmentsNotesColumnOptions))]
        [Ignore]
        public List<string> AttachmentsNotesColumnOptions { get; set; }

        /// <summary>
        /// Only allocates empty lists. Every flag stays false and no column tag is selected, so an
        /// instance built this way shows nothing until loaded data replaces these values.
        /// </summary>
        public SiteMinuteReportOptionsTemplate()
        {
            RolesPresencesColumnOptions = new List<string>();
            LotsPresencesColumnOptions = new List<string>();
            GeneralNotesColumnOptions = new List<string>();
            RolesNotesColumnOptions = new List<string>();
            LotsNotesColumnOptions = new List<string>();
            AttachmentsNotesColumnOptions = new List<string>();
        }

        /// <summary>
        /// Seeds the defaults for a new template. Every flag is true except ByCompanies, ByLot and
        /// PageBreak. Chaining to base(id) skips the parameterless constructor, so the lists must
        /// be allocated again here.
        /// </summary>
        public SiteMinuteReportOptionsTemplate(string id) : base(id)
        {
            Word = true;
            PDF = true;
            Full = true;
            ByCompanies = false;
            ByLot = false;
            PageBreak = false;
            EmptySections = true;
            FrontPage = true;
            NextMinute = true;
            Presences = true;
            GeneralNotes = true;
            RolesNotes = true;
            LotsNotes = true;
            AttachmentsNotes = true;
            ImageCompression = Compression.Default;
            ToDoNotes = true;
            InProgressNotes = true;
            DoneNotes = true;
            Notes = true;
            RolesPresencesColumnOptions = new List<string>();
            LotsPresencesColumnOptions = new List<string>();
            GeneralNotesColumnOptions = new List<string>();
            RolesNotesColumnOptions = new List<string>();
            LotsNotesColumnOptions = new List<string>();
            AttachmentsNotesColumnOptions = new List<string>();
            // Roles get eight presence tags, with NumPresenceTag and NomPresenceTag left out. Lots
            // get those same eight plus Effectif, Penalite and PenaliteEntreprise, eleven in all.
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.EntreprisePresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.AdressePresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.ContactNomPresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.TelPresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.ConvocPresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.PresencePresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.ConvocNextPresenceTag);
            RolesPresencesColumnOptions.Add(SiteMinuteExportTags.DiffusionPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.EntreprisePresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.AdressePresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.ContactNomPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.TelPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.ConvocPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.PresencePresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.ConvocNextPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.DiffusionPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.EffectifPresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.PenalitePresenceTag);
            LotsPresencesColumnOptions.Add(SiteMinuteExportTags.PenaliteEntreprisePresenceTag);
            // Each notes list starts with Output1Tag, Output2Tag and ColorTag. GetNotesColumnTag
            // maps these to the Dates, Status and Color options, so Title, Number and CreationDate
            // start unselected.
            GeneralNotesColumnOptions.Add(SiteMinuteExportTags.Output1Tag);
            GeneralNotesColumnOptions.Add(SiteMinuteExportTags.Output2Tag);
            GeneralNotesColumnOptions.Add(SiteMinuteExportTags.ColorTag);
            RolesNotesColumnOptions.Add(SiteMinuteExportTags.Output1Tag);
            RolesNotesColumnOptions.Add(SiteMinuteExportTags.Output2Tag);
            RolesNotesColumnOptions.Add(SiteMinuteExportTags.ColorTag);
            LotsNotesColumnOptions.Add(SiteMinuteExportTags.Output1Tag);
            LotsNotesColumnOptions.Add(SiteMinuteExportTags.Output2Tag);
            LotsNotesColumnOptions.Add(SiteMinuteExportTags.ColorTag);
            AttachmentsNotesColumnOptions.Add(SiteMinuteExportTags.Output1Tag);
            AttachmentsNotesColumnOptions.Add(SiteMinuteExportTags.Output2Tag);
            AttachmentsNotesColumnOptions.Add(SiteMinuteExportTags.ColorTag);
        }

        /// <summary>
        /// A JSON payload that omits a list leaves that property null; each one is replaced by an
        /// empty list so callers can Add or Contains without null checks.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            RolesPresencesColumnOptions = RolesPresencesColumnOptions ?? new List<string>();
            LotsPresencesColumnOptions = LotsPresencesColumnOptions ?? new List<string>();
            GeneralNotesColumnOptions = GeneralNotesColumnOptions ?? new List<string>();
            RolesNotesColumnOptions = RolesNotesColumnOptions ?? new List<string>();
            LotsNotesColumnOptions = LotsNotesColumnOptions ?? new List<string>();
            AttachmentsNotesColumnOptions = AttachmentsNotesColumnOptions ?? new List<string>();
        }

        /// <summary>
        /// The blob properties are assigned nowhere else in this class, so a list edited without a
        /// later call here is not reflected in its blob column.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            // Plain string lists need no type names, so the serializer's default settings are
            // used.
            RolesPresencesColumnOptionsBlob = await serializer.SerializeAsync(RolesPresencesColumnOptions).NoSync();
            LotsPresencesColumnOptionsBlob = await serializer.SerializeAsync(LotsPresencesColumnOptions).NoSync();
            GeneralNotesColumnOptionsBlob = await serializer.SerializeAsync(GeneralNotesColumnOptions).NoSync();
            RolesNotesColumnOptionsBlob = await serializer.SerializeAsync(RolesNotesColumnOptions).NoSync();
            LotsNotesColumnOptionsBlob = await serializer.SerializeAsync(LotsNotesColumnOptions).NoSync();
            AttachmentsNotesColumnOptionsBlob = await serializer.SerializeAsync(AttachmentsNotesColumnOptions).NoSync();
        }

        /// <summary>
        /// Reverses BeforeSaving after the base class has initialized; any blob that deserializes
        /// to null, such as a missing one, yields an empty list instead.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            var rolesPVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(RolesPresencesColumnOptionsBlob).NoSync();
            RolesPresencesColumnOptions = rolesPVM ?? new List<string>();
            var LotsPVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(LotsPresencesColumnOptionsBlob).NoSync();
            LotsPresencesColumnOptions = LotsPVM ?? new List<string>();
            var gnVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(GeneralNotesColumnOptionsBlob).NoSync();
            GeneralNotesColumnOptions = gnVM ?? new List<string>();
            var rnVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(RolesNotesColumnOptionsBlob).NoSync();
            RolesNotesColumnOptions = rnVM ?? new List<string>();
            var LnVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(LotsNotesColumnOptionsBlob).NoSync();
            LotsNotesColumnOptions = LnVM ?? new List<string>();
            var anVM = await serializer.DeserializeFromInternalObjectAsync<List<string>>(AttachmentsNotesColumnOptionsBlob).NoSync();
            AttachmentsNotesColumnOptions = anVM ?? new List<string>();
        }

        /// <summary>
        /// The path is built from fixed segments only, so it is the same for every template
        /// regardless of its Id.
        /// </summary>
        public override string GetWebServiceRelativeURI()
            => UrlBuilder.Combine("/referentielservices/", "reportoptions", "siteminutes");
    }
}
namespace BatMobile.Site.CompteRendu.Export.Options
{
    using BatMobile.SDK.Utils;
    using System;
    using Wording = BatMobile.Wording;

    /// <summary>
    /// Turns an Element into its localized minutes label; any value without a case, including an
    /// undefined cast, returns an empty string.
    /// </summary>
    public static class ElementExtensions
    {
        public static string ValueToString(this Element element)
        {
            switch (element)
            {
                case Element.TaskToDo:
                    return Wording.Minutes.tasksToDo;
                case Element.TaskDoing:
                    return Wording.Minutes.tasksInProgress;
                case Element.TaskDone:
                    return Wording.Minutes.tasksDone;
                case Element.Note:
                    return Wording.Minutes.notes;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Wraps the value so a list control showing ToString displays the label rather than the
        /// enum name.
        /// </summary>
        public static ElementViewModel ToViewModel(this Element element)
            => new ElementViewModel(element);
    }

    /// <summary>
    /// Exposes Element with a public setter; its display text is always recomputed from the current
    /// value.
    /// </summary>
    public class ElementViewModel
    {
        public Element Element { get; set; }

        public ElementViewModel(Element element)
        {
            Element = element;
        }

        public override string ToString()
            => Element.ValueToString();
    }

    /// <summary>
    /// Gives each notes column two mappings that must stay in step: a display label and the export
    /// tag stored in the template's notes lists.
    /// </summary>
    public static class NotesColumnOptionExtensions
    {
        public static string ValueToString(this NotesColumnOption option)
        {
            switch (option)
            {
                case NotesColumnOption.Title:
                    return Wording.Minutes.title;
                case NotesColumnOption.Number:
                    return Wording.Minutes.reportNumber;
                case NotesColumnOption.CreationDate:
                    return Wording.Minutes.createdDate;
                case NotesColumnOption.Dates:
                    return Wording.Minutes.expectedDates;
                case NotesColumnOption.Status:
                    return Wording.Business.status;
                case NotesColumnOption.Color:
                    return Wording.Skeleton.color;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the tag stored in the template's notes lists. For example, Status gives
        /// Output2Tag, which the id constructor adds to each notes list, while Title gives
        /// TitleTag, which it does not. Unmapped values return an empty string.
        /// </summary>
        public static string GetNotesColumnTag(this NotesColumnOption column)
        {
            switch (column)
            {
                case NotesColumnOption.Title:
                    return SiteMinuteExportTags.TitleTag;
                case NotesColumnOption.Number:
                    return SiteMinuteExportTags.NoteReportNumberTag;
                case NotesColumnOption.CreationDate:
                    return SiteMinuteExportTags.CreatedOnTag;
                case NotesColumnOption.Dates:
                    return SiteMinuteExportTags.Output1Tag;
                case NotesColumnOption.Status:
                    return SiteMinuteExportTags.Output2Tag;
                case NotesColumnOption.Color:
                    return SiteMinuteExportTags.ColorTag;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds a wrapper whose ToString shows the same label ValueToString returns.
        /// </summary>
        public static NotesColumnOptionViewModel ToViewModel(this NotesColumnOption option)
            => new NotesColumnOptionViewModel(option);
    }

    public class NotesColumnOptionViewModel
    {

        public NotesColumnOption Option { get; set; }

        public NotesColumnOptionViewModel(NotesColumnOption option)
        {
            Option = option;
        }

        public override string ToString()
            => Option.ValueToString();
    }

    /// <summary>
    /// The switch has no default branch. Values other than PageBreaks and EmptySections fall
    /// through to the empty string after it, the same result as the other extensions.
    /// </summary>
    public static class PageSettingExtensions
    {
        public static string ValueToString(this PageSetting pageSetting)
        {
            switch (pageSetting)
            {
                case PageSetting.PageBreaks:
                    return Wording.Business.reportPageBreakTitle;
                case PageSetting.EmptySections:
                    return Wording.Minutes.emptySections;
            }
            return string.Empty;
        }

        /// <summary>
        /// Wraps the setting so a list control can show its label.
        /// </summary>
        public static PageSettingViewModel ToViewModel(this PageSetting pageSetting)
            => new PageSettingViewModel(pageSetting);
    }

    public class PageSettingViewModel
    {

        public PageSetting Setting { get; set; }

        public PageSettingViewModel(PageSetting setting)
        {
            Setting = setting;
        }

        public override string ToString()
            => Setting.ValueToString();
    }

    /// <summary>
    /// Labels for presence-table columns; Number and Entreprise use Skeleton and Business wording
    /// while most others come from Minutes.
    /// </summary>
    public static class PresencesColumnOptionExtensions
    {
        public static string ValueToString(this PresencesColumnOption option)
        {
            switch (option)
            {
                case PresencesColumnOption.Number:
                    return Wording.Skeleton.numberUppercase;
                case PresencesColumnOption.Name:
                    return Wording.Skeleton.name;
                case PresencesColumnOption.Entreprise:
                    return Wording.Business.entrepriseTitle;
                case PresencesColumnOption.Adresse:
                    return Wording.Skeleton.address;
                case PresencesColumnOption.Contact:
                    return Wording.Minutes.representative;
                case PresencesColumnOption.Telephone:
                    return Wording.Skeleton.phone;
                case PresencesColumnOption.Convocation:
                    return Wording.Minutes.requested;
                case PresencesColumnOption.Presence:
                    return Wording.Minutes.present;
                case PresencesColumnOption.NextConvocation:
                    return Wording.Minutes.nextMeetingRequest;
                case PresencesColumnOption.Diffusion:
                    return Wording.Minutes.transmitShort;
                case PresencesColumnOption.Penalite:
                    return Wording.Minutes.penaltiesContact;
                case PresencesColumnOption.Effectif:
                    return Wording.Minutes.staffCompany;
                case PresencesColumnOption.PenaliteEntreprise:
                    return Wording.Minutes.penaltiesCompany;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the tag stored in the template's presence lists. For example, Effectif gives
        /// EffectifPresenceTag, which the id constructor puts only in the lots list. Number gives
        /// NumPresenceTag, which neither default list contains. Unmapped values return an empty
        /// string.
        /// </summary>
        public static string GetPresencesColumnTag(this PresencesColumnOption column)
        {
            switch (column)
            {
                case PresencesColumnOption.Number:
                    return SiteMinuteExportTags.NumPresenceTag;
                case PresencesColumnOption.Name:
                    return SiteMinuteExportTags.NomPresenceTag;
                case PresencesColumnOption.Entreprise:
                    return SiteMinuteExportTags.EntreprisePresenceTag;
                case PresencesColumnOption.Adresse:
                    return SiteMinuteExportTags.AdressePresenceTag;
                case PresencesColumnOption.Contact:
                    return SiteMinuteExportTags.ContactNomPresenceTag;
                case PresencesColumnOption.Telephone:
                    return SiteMinuteExportTags.TelPresenceTag;
                case PresencesColumnOption.Convocation:
                    return SiteMinuteExportTags.ConvocPresenceTag;
                case PresencesColumnOption.Presence:
                    return SiteMinuteExportTags.PresencePresenceTag;
                case PresencesColumnOption.NextConvocation:
                    return SiteMinuteExportTags.ConvocNextPresenceTag;
                case PresencesColumnOption.Diffusion:
                    return SiteMinuteExportTags.DiffusionPresenceTag;
                case PresencesColumnOption.Penalite:
                    return SiteMinuteExportTags.PenalitePresenceTag;
                case PresencesColumnOption.Effectif:
                    return SiteMinuteExportTags.EffectifPresenceTag;
                case PresencesColumnOption.PenaliteEntreprise:
                    return SiteMinuteExportTags.PenaliteEntreprisePresenceTag;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other ToViewModel helpers, this one also takes a visibility flag, which is
        /// copied unchanged into the wrapper.
        /// </summary>
        public static PresencesColumnOptionViewModel ToViewModel(this PresencesColumnOption option, bool isVisible)
            => new PresencesColumnOptionViewModel(option, isVisible);
    }

    /// <summary>
    /// Pairs a presence column with a mutable IsVisible flag; ToString ignores the flag and returns
    /// only the label.
    /// </summary>
    public class PresencesColumnOptionViewModel
    {
        public PresencesColumnOption Option { get; set; }
        public bool IsVisible { get; set; }

        public PresencesColumnOptionViewModel(PresencesColumnOption option, bool isVisible)
        {
            Option = option;
            IsVisible = isVisible;
        }

        public override string ToString()
            => Option.ValueToString();
    }

    /// <summary>
    /// Turns a report section into its localized label; the front-page label comes from Business
    /// wording, the rest from Minutes, and unknown values give an empty string.
    /// </summary>
    public static class SectionExtensions
    {
        public static string ValueToString(this Section section)
        {
            switch (section)
            {
                case Section.FrontPage:
                    return Wording.Business.sectionFrontPage;
                case Section.NextReunion:
                    return Wording.Minutes.nextMeeting;
                case Section.Presences:
                    return Wording.Minutes.attendance;
                case Section.General:
                    return Wording.Minutes.general;
                case Section.Coordination:
                    return Wording.Minutes.coordination;
                case Section.SuiviLot:
                    return Wording.Minutes.suiviLot;
                case Section.Annexes:
                    return Wording.Minutes.appendices;
                default:
                    return string.Empty;
            }
        }

        public static SectionViewModel ToViewModel(this Section section)
            => new SectionViewModel(section);
    }

    /// <summary>
    /// Wraps a Section for display; changing Section later changes what ToString returns.
    /// </summary>
    public class SectionViewModel
    {
        public Section Section { get; set; }

        public SectionViewModel(Section section)
        {
            Section = section;
        }

        public override string ToString()
            => Section.ValueToString();
    }
}
