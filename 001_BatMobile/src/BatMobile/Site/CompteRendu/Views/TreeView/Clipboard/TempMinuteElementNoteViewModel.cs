/*
 * Provides a note view model that reads its pictures from a separate temporary picture type until
 * it is flagged as pasted. It also provides that temporary picture type, which carries the same
 * database table and site table attributes as a stored type.
 */
namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
    using BatMobile.Database;
    using BatMobile.Site.CompteRendu;
    using BatMobile.Site.CompteRendu.Elements;
    using BatMobile.Site.CompteRendu.Models.Elements;
    using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
    using BatMobile.Skeleton;
    using BatMobile.Skeleton.Save;
    using SolbeRia.XForms.SDK.Controls;
    using Stubble.Core.Builders;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class TempMinuteElementNoteViewModel : MinuteElementNoteViewModel
    {
        /// <summary>
        /// Selects the picture source in GetPictureAsync: false, the default, reads
        /// TempMinuteElementPicture records and true uses the base lookup.
        /// </summary>
        public bool Pasted { get; set; }

        public TempMinuteElementNoteViewModel(MinuteElementBase element, SiteMinuteInfos minuteInfos) : base(element, minuteInfos)
        {
        }

        /// <summary>
        /// The same id is looked up only in the store that Pasted selects.
        /// </summary>
        protected override async Task<BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture> GetPictureAsync(string id)
            => Pasted ? await base.GetPictureAsync(id) : await LazySerialization.GetAsync<TempMinuteElementPicture>(id);
    }

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable()]
    public class TempMinuteElementPicture : BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture
    {
        public TempMinuteElementPicture() : base()
        { }

        /// <summary>
        /// Passes every identifier to the base picture unchanged.
        /// </summary>
        public TempMinuteElementPicture(string id, string idRoot, string minuteId, int reportNumber) : base(id, idRoot, minuteId, reportNumber)
        { }
    }
}
