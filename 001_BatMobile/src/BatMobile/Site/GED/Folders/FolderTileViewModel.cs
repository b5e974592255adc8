/*
 * Shows one Folder as a tile. Title swaps known fixed folder names for wording text, and
 * Description shows the element count with the formatted size. OpenCommand navigates to a GedPage
 * opened at the folder's full path. The tile keeps its site so the page it opens is built for that
 * same site.
 */
using BatMobile.Site.GED.Utils;
using BatMobile.Site.GED.Views;
using BatMobile.SkeletonImpl.Serialization;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using BatMobile.Skeleton.Framework;
using BatMobile.Wording;
using System;

namespace BatMobile.Site.GED.Folders
{
    public class FolderTileViewModel : GedTileViewModelBase
    {
        public SiteModel Chantier { get; set; }

        public Folder Model { get; private set; }

        /// <summary>
        /// Name is compared exactly against the PathFactory constants, in this order. Any other
        /// name, such as a company subfolder, is shown as it is.
        /// </summary>
        public override string Title
        {               
            get
            {
                if (Model.Name.Equals(PathFactory.CRReunion))
                {
                    return Wording.Ged.compteRenduReunion;
                }
                else if (Model.Name.Equals(PathFactory.BER))
                {
                    return Wording.Ged.bers;
                }
                else if (Model.Name.Equals(PathFactory.RNC))
                {
                    return Wording.Ged.ReleveNonConformites;
                }
                else if (Model.Name.Equals(PathFactory.RGPA))
                {
                    return Wording.Ged.releveObvobex;
                }
                else if (Model.Name.Equals(PathFactory.RGDC))
                {
                    return Wording.Ged.releveGdc;
                }
                else if (Model.Name.Equals(PathFactory.PVS))
                {
                    return Wording.Ged.pvs;
                }
                else if (Model.Name.Equals(PathFactory.Dashboard))
                {
                    return Wording.Ged.dashboard;
                }
                else if (Model.Name.Equals(PathFactory.Montage))
                {
                    return Wording.Ged.montage;
                }
                else
                {
                    return Model.Name;
                }
            } 
        }

        /// <summary>
        /// The plural word is used only when the count is above 1, so 0 and 1 both take the
        /// singular. For example, 3 elements give "3 " plus the plural word plus " - ", followed by
        /// the text from GetGedItemSizeToString.
        /// </summary>
        public override string Description
        {
            get
            {
                var size = Model.Size;
                var files = Model.NbElement > 1 ? Wording.Ged.files : Wording.Ged.file;
                var strNbFiles = $"{Model.NbElement} {files} - ";
                var strSize = GedTools.GetGedItemSizeToString(size);

                return strNbFiles + strSize;
            }
        }

        /// <summary>
        /// Model must be non-null, because Title, Description and OpenAsync all read it. OpenAsync
        /// is wrapped in a MutexAsyncCommand. IsItem is set to false for folder tiles.
        /// </summary>
        public FolderTileViewModel(SiteModel chantier, Folder model)
        {
            this.Model = model;
            this.Chantier = chantier;
            this.IsItem = false;
            this.OpenCommand = new MutexAsyncCommand(OpenAsync);
        }

        /// <summary>
        /// Builds the page for the same site and for this folder's FullPathInName, then hands it to
        /// the app-wide navigator.
        /// </summary>
        protected async Task OpenAsync()
        {
            PageSkeleton page = new GedPage(new GedViewModel(this.Chantier, this.Model.FullPathInName, false));
            await AppViewModel.Instance.NavigateAsync(page, true, true, null);
        }        
    }
}
