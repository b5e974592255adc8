/*
 * View model for one site tile in a list: it shows the site's name and address from its site
 * infos, a fixed placeholder image when no photo applies, a favourite flag and a synchronization
 * state. OpenCommand runs OpenSiteAsync, which loads the site's root zone, checks whether the site
 * may be opened and navigates to a page chosen by the user's status. SwitchSiteFavoriteCommand
 * flips the flag, saves it into the current user's favourites list and then raises
 * IsFavoriteChanged. The constructor loads no stored state, so callers run LoadFavoriteStateAsync
 * and ComputeSiteSynchronizationStateAsync to fill the favourite flag and synchronization state.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Flags;
using BatMobile.Site.Reserve;
using BatMobile.SDK.Controls.Tile;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Sites;
using BatMobile.Sites.Favorite;
using BatMobile.Skeleton.Users;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site
{
    public class SiteTileViewModel : PhotoTileViewModelBase
    {
        public SiteModel Site { get; private set; }
        
        public override string Title
        {
            get { return Site.SiteInfos.Name; }
        }

        public override string Description
        {
            // A site without an address gives an empty string instead of null, so the tile text
            // never shows "null".
            get { return Site.SiteInfos.Address?.NumAndStreet ?? string.Empty; }
        }

        public string SecondaryDescription
        {
            // Appended to the base global description in GetGlobalDescription.
            get { return Site.SiteInfos.Address?.ZipCodeCity ?? string.Empty; }
        }

        public override string DefaultPhoto
        {
            get { return "vignette_chantier.png"; }
        }

        /// <summary>
        /// Raised with null event args after each toggle, whether or not the favourites list could
        /// be loaded and saved.
        /// </summary>
        public event PropertyChangingEventHandler IsFavoriteChanged;
	    private bool _isFavorite;
        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                // There is no equality check, so assigning the same value still raises a change
                // notification.
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        public AncestorSynchronizationStateViewModel SynchronizationStateVM { get; set; }

        public MutexAsyncCommand SwitchSiteFavoriteCommand { get; private set; }

        public SiteTileViewModel(SiteModel site) : base(site?.SiteInfos)
        {
            Site = site;

            SynchronizationStateVM = new AncestorSynchronizationStateViewModel();

            OpenCommand = new MutexAsyncCommand(OpenSiteAsync);
            SwitchSiteFavoriteCommand = new MutexAsyncCommand(SwitchSiteFavorite);
        }

        private async Task SwitchSiteFavorite()
        {
            // The flag flips before the stored list is read, so the tile updates at once; if the
            // list comes back null, the new flag stays but nothing is saved.
            IsFavorite = !IsFavorite;

            SegmentAnalyticsService.TrackAction(IsFavorite ? TrackingAction.AddFavorite : TrackingAction.RemoveFavorite);

            var favoriteChantiers = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();

            if (favoriteChantiers != null)
            {
                if (IsFavorite)
                {
                    favoriteChantiers.AddFavorite(Site.Id);
                }
                else
                {
                    favoriteChantiers.RemoveFavorite(Site.Id);
                }

                // Saving runs only after the add or remove, so the stored list matches the new
                // flag.
                await favoriteChantiers.Save();
            }

            IsFavoriteChanged?.Invoke(this, null);
        }

        protected override PieceJointe GetPieceJointe()
        {
            return Site?.SiteInfos?.Photo;
        }

        public async Task OpenSiteAsync()
        {
            var rootZone = await Site.GetRootZoneAsync();

            // Without a root zone there is nothing to browse, so the user sees an error and no
            // page opens.
            if (rootZone == null)
            {
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.decoupageError, Wording.Skeleton.ok);
                return;
            }

            var siteOpeningResult = await SiteHelper.CheckSiteOpeningInfosAsync(Site);

            // When the site cannot be opened, this method does nothing more.
            if (siteOpeningResult.CanBeOpened)
            {
                PageSkeleton pageSuivante;
                // Subcontractors get a reserves section page, and one access service instance is
                // shared by its view model and its tile resolver; every other status gets the
                // multi-module page.
                if (siteOpeningResult.UserStatus == ApplicationStatus.Subcontractor)
                {
                    var accessService = new SubcontractorReserveAccessService(new ModuleContext());
                    pageSuivante = new SectionPage(new ReservesSectionViewModel(Site, rootZone, accessService, new DecoupageTileResolver(Site, accessService)));
                }
                else
                {
                    pageSuivante = new MultiModulesPage(new MultiModulesViewModel(Site, rootZone));
                }

                await AppViewModel.Instance.NavigateAsync(pageSuivante);
            }
        }
        
        /// <summary>
        /// True only after ComputeSiteSynchronizationStateAsync has stored a non-null state.
        /// </summary>
        public bool HasState() => SynchronizationStateVM.SynchronizationState.HasValue;
        
        public async Task ComputeSiteSynchronizationStateAsync()
        {
            var localSiteState = await LocalAncestorSynchronizationStateHelper.GetStateAsync(Site.Id);
            // If no local state is stored, this sets null, so HasState returns false.
            SynchronizationStateVM.SynchronizationState = localSiteState?.AncestorState;
        }

        public async Task LoadFavoriteStateAsync()
        {
            var favoriteChantiers = await FavoriteChantiers.GetCurrentUserFavoriteChantiersAsync();
            if( favoriteChantiers != null)
            {
                // When the list is null, the flag keeps its previous value.
                IsFavorite = favoriteChantiers.ActualFavorites.Contains(Site.Id);
            }
        }

        /// <summary>
        /// Refreshes what a tile built for the given visualization mode shows from the stored data:
        /// its favourite state.
        /// </summary>
        public async Task RefreshWithParamsAsync(SDK.ElementsVisualizer.VisualizationMode mode)
        {
            // The mode is not used; only the favourite flag is reloaded.
            await LoadFavoriteStateAsync();
        }

        /// <summary>
        /// If the base returns "Site A" and the zip-and-city text is "75001 Paris", the result is
        /// "Site A 75001 Paris"; with no address it ends in a trailing space.
        /// </summary>
        public override string GetGlobalDescription()
            => base.GetGlobalDescription() + " " + SecondaryDescription;
    }
}
