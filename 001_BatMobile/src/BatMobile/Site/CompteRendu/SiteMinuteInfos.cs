using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;
using Microsoft.AppCenter.Crashes;
using MoreLinq;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;

using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Utils;

namespace BatMobile.Site.CompteRendu
{
    /// <summary>
    /// Meeting details section: this meeting's date, time and place, the next meeting's schedule,
    /// and attendance per role and per trade package.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class SiteMinuteInfos : MinuteMultiSection
    {
        /// <summary>
        /// Nombre par défaut du numéro de compte rendu lors de la création d'un nouveau compte rendu.
        /// </summary>
        public static int DefaultReportNumber = 1;

        /// <summary>
        /// Numéro du compte rendu saisi par l'utilisateur.
        /// </summary>
        public int ReportNumber { get; set; }

        /// <summary>
        /// Date de début de la réunion saisie par l'utilisateur.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Heure de la réunion saisie par l'utilisateur.
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Lieu de la réunion saisie par l'utilisateur.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Ordre du jour de la réunion.
        /// </summary>
        public string Agenda { get; set; }

        /// <summary>
        /// Date de la réunion de l'avenir choisit par l'utilisateur.
        /// </summary>
        public DateTime NextDate { get; set; }

        /// <summary>
        /// Spécifie si le mode choisit par l'utilisateur pour la prochaine réunion
        /// est celui par défaut c'est à dire qu'une semaine minimum doit s'écouler
        /// entre chaque cr ou le mode 'selon besoin'.
        /// </summary>
        public DateModes NextDateMode { get; set; }

        /// <summary>
        /// Heure de la réunion de l'avenir choisit par l'utilisateur.
        /// </summary>
        public TimeSpan NextTime { get; set; }

        /// <summary>
        /// Lieu de la réunion de l'avenir choisit par l'utilisateur.
        /// </summary>
        public string NextLocation { get; set; }

        /// <summary>
        /// Délai de remise des observations saisi pour la prochain réunion par l'utilisateur.
        /// </summary>
        public int DaysDeadline { get; set; }

        /// <summary>
        /// Présence des rôles sous forme de texte sérialisé.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(RolesMetadataBlob))]
        public string RolesMetadataBlob { get; set; }

        /// <summary>
        /// Présence des rôles.
        /// </summary>
        [JsonProperty(nameof(RolesMetadata))]
        [Ignore]
        public List<AssignationMetadata> RolesMetadata { get; set; }

        /// <summary>
        /// Mise à jour des lots sous forme de texte sérialisé.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(LotsMetadataBlob))]
        public string LotsMetadataBlob { get; set; }

        /// <summary>
        /// Mise à jour des lots.
        /// </summary>
        [JsonProperty(nameof(LotsMetadata))]
        [Ignore]
        public List<AssignationMetadata> LotsMetadata { get; set; }

        /// <summary>
        /// Sub-sections are looked up by name; the view model uses these same names as literals
        /// when recording attendance changes.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public MinuteSubSection RolesPresenceSubSection => GetSubSection(nameof(RolesPresenceSubSection));
        
        [JsonIgnore]
        [Ignore]
        public MinuteSubSection LotsPresenceSubSection => GetSubSection(nameof(LotsPresenceSubSection));
        
        #region Constructeurs

        public SiteMinuteInfos()
        { }

        /// <summary>
        /// New reports start today at midnight, with the next meeting a week later at 8:00, for
        /// example today the 3rd gives next date the 10th, and an 8-day deadline for comments.
        /// </summary>
        public SiteMinuteInfos(string id, string idRoot, string minuteId)
            : base(id, idRoot, minuteId)
        {
            RolesMetadata = new List<AssignationMetadata>();
            LotsMetadata = new List<AssignationMetadata>();
            IdRoot = idRoot;
            Date = DateTools.LocalTodayAtMidnightUtc();
            NextDate = Date.AddDays(7);
            NextDateMode = DateModes.Date;
            NextTime = new TimeSpan(8, 0, 0);
            ReportNumber = DefaultReportNumber;
            DaysDeadline = 8;
        }

        /// <summary>
        /// Each attendance entry is rebuilt from its ids and source entry, so the copy keeps a list
        /// of its own instead of sharing the source's; the source lists must not be null.
        /// </summary>
        public SiteMinuteInfos(string id, SiteMinuteInfos siteMinuteInfos)
            : base(id, siteMinuteInfos)
        {
            ReportNumber = siteMinuteInfos.ReportNumber;
            Date = siteMinuteInfos.Date;
            Time = siteMinuteInfos.Time;
            Location = siteMinuteInfos.Location;
            Agenda = siteMinuteInfos.Agenda;
            NextDate = siteMinuteInfos.NextDate;
            NextDateMode = siteMinuteInfos.NextDateMode;
            NextTime = siteMinuteInfos.NextTime;
            NextLocation = siteMinuteInfos.NextLocation;
            DaysDeadline = siteMinuteInfos.DaysDeadline;

            RolesMetadata = new List<AssignationMetadata>();
            foreach (var roleMetadata in siteMinuteInfos.RolesMetadata)
            {
                RolesMetadata.Add(new AssignationMetadata(roleMetadata.TacheId, roleMetadata.EntrepriseId, roleMetadata.ContactId, roleMetadata));
            }

            LotsMetadata = new List<AssignationMetadata>();
            foreach (var lotMetadata in siteMinuteInfos.LotsMetadata)
            {
                LotsMetadata.Add(new AssignationMetadata(lotMetadata.TacheId, lotMetadata.EntrepriseId, lotMetadata.ContactId, lotMetadata));
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// JSON without the attendance lists would leave them null; this keeps them as empty lists
        /// so callers can iterate them without checks.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            RolesMetadata = RolesMetadata ?? new List<AssignationMetadata>();
            LotsMetadata = LotsMetadata ?? new List<AssignationMetadata>();
        }

        #endregion
        
        /// <summary>
        /// Returns the sub-sections sorted by name and awaits nothing, so it completes at once.
        /// </summary>
        public override async Task<List<MinuteSubSection>> GetAllSubSectionsAsync()
        {
            return SubSections.OrderBy(subSec => subSec.Name).ToList();
        }

        /// <summary>
        /// The attendance lists are ignored by SQLite, so they are stored as serialized text in
        /// blob columns just before each save.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            RolesMetadataBlob = await serializer.SerializeAsync(RolesMetadata).NoSync();
            LotsMetadataBlob = await serializer.SerializeAsync(LotsMetadata).NoSync();
        }

        /// <summary>
        /// Rebuilds the attendance lists from the blob columns after loading; an empty or
        /// unreadable blob gives an empty list, never null.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            List<AssignationMetadata> itemsR = await serializer.DeserializeFromInternalObjectAsync<List<AssignationMetadata>>(RolesMetadataBlob).NoSync();
            RolesMetadata = itemsR ?? new List<AssignationMetadata>();
            List<AssignationMetadata> itemsL = await serializer.DeserializeFromInternalObjectAsync<List<AssignationMetadata>>(LotsMetadataBlob).NoSync();
            LotsMetadata = itemsL ?? new List<AssignationMetadata>();
        }

        #region Tools
        /// <summary>
        /// Retourne la date actuelle ou la date de début de la réunion.
        /// </summary>
        public DateTime GetDateOrToday() =>
            DateTime.Equals(Date, ApplicationServices.NO_DATE_SELECTED) ? DateTools.LocalTodayAtMidnightUtc() : Date;
        #endregion

        /// <summary>
        /// Shallow clone: the attendance lists and sub-sections are shared with this instance, so
        /// changing them in one changes the other.
        /// </summary>
        public override MinuteSection Clone()
        {
            return new SiteMinuteInfos
            {
                Id = Id,
                IdRoot = IdRoot,
                SiteMinuteId = SiteMinuteId,
                ReportNumber = ReportNumber,
                Date = Date,
                Time = Time,
                Location = Location,
                Agenda = Agenda,
                NextDate = NextDate,
                NextDateMode = NextDateMode,
                NextLocation = NextLocation,
                NextTime = NextTime,
                DaysDeadline = DaysDeadline,
                RolesMetadata = RolesMetadata,
                LotsMetadata = LotsMetadata,
                SubSections = SubSections,
                IsVisible = IsVisible,
                Name = Name
            };
        }

        /// <summary>
        /// Assigns the same list instances from the source, so both objects then share attendance
        /// and sub-sections; ids and the root are not copied.
        /// </summary>
        public void Copy(SiteMinuteInfos from)
        {
            ReportNumber = @from.ReportNumber;
            Date = @from.Date;
            Time = @from.Time;
            Location = @from.Location;
            Agenda = @from.Agenda;
            NextDate = @from.NextDate;
            NextDateMode = @from.NextDateMode;
            NextLocation = @from.NextLocation;
            NextTime = @from.NextTime;
            DaysDeadline = @from.DaysDeadline;
            RolesMetadata = @from.RolesMetadata;
            LotsMetadata = @from.LotsMetadata;
            SubSections = @from.SubSections;
            IsVisible = @from.IsVisible;
            Name = @from.Name;
        }

        public static string Prefix = "SiteMinuteInfos_";
    }
}
