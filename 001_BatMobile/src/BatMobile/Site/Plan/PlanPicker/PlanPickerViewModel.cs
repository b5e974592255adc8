/*
 * Runs a popup where the user walks down sections until they pick a plan. SelectPlanAsync pushes
 * the popup, loads the starting section, then waits on a TaskCompletionSource that a plan tile
 * completes through SetSelectedPlan. Once a plan is picked, it closes the popup and returns the
 * plan's id. LoadSectionAsync keeps Levels as a breadcrumb stack: it pushes a level when moving
 * forward and trims levels when moving backward. It then rebuilds Parts with one tile per part of
 * the section. SetSelectedPlan relies on _tcs, so it is only meaningful after SelectPlanAsync has
 * started.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Infos;
using BatMobile.Site.Plan.PlanPicker.Tiles;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Plan.PlanPicker
{
    public class PlanPickerViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        /// <summary>
        /// Created anew on each SelectPlanAsync call and completed by SetSelectedPlan.
        /// </summary>
        TaskCompletionSource<string> _tcs;

        public ObservableCollection<PickerLevelViewModel> Levels { get; private set; }
        public ObservableCollectionExtended<PlanPickerTileViewModelBase> Parts { get; private set; }

        public MutexAsyncCommand<PickerLevelViewModel> JumpToSectionCommand { get; private set; }
        public MutexAsyncCommand GoBackCommand { get; private set; }

        bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        bool _isSectionEmpty = false;
        public bool IsSectionEmpty
        {
            get => _isSectionEmpty;
            set
            {
                _isSectionEmpty = value;
                OnPropertyChanged("IsSectionEmpty");
            }
        }

        /// <summary>
        /// Computed from Levels, so LoadSectionAsync raises its change and refreshes GoBackCommand
        /// by hand.
        /// </summary>
        public bool CanGoBack => Levels.Count > 1;

        public PlanPickerViewModel()
        {
            Levels = new ObservableCollection<PickerLevelViewModel>();
            Parts = new ObservableCollectionExtended<PlanPickerTileViewModelBase>();

            // A breadcrumb tap uses backward mode, so the levels above the tapped one are dropped
            // rather than a duplicate being pushed.
            JumpToSectionCommand = new MutexAsyncCommand<PickerLevelViewModel>(level => LoadSectionAsync(level.Section, true));
            GoBackCommand = new MutexAsyncCommand(l => GoBackAsync(), l => CanGoBack);
        }

        async Task GoBackAsync()
        {
            // For example, with levels [Root, Zone1], this reloads Root and pops Zone1.
            if (Levels.Count > 1)
                await LoadSectionAsync(Levels[Levels.Count - 2].Section, true);
        }

        public async Task LoadSectionAsync(PartBaseModel section, bool backward = false)
        {
            // Reloading the section already on top does nothing, so repeated taps leave the tiles
            // untouched.
            if (section == Levels.LastOrDefault()?.Section) return;

            IsLoading = true;

            if (backward)
            {
                // Pops levels until the target is on top, so [A, B, C] jumped to A becomes [A]. If
                // the target is not in the stack, every level is removed.
                while (Levels.LastOrDefault()?.Section != section && Levels.Any())
                    Levels.RemoveAt(Levels.Count - 1);
            }
            else
            {
                string levelName = section.Label;

                // A section without a predecessor is the root, so it is labelled with the site's
                // name. If the site is not found, the section's own label is kept.
                if (string.IsNullOrEmpty(section.PredecessorId))
                {
                    // Get the site's name from the section model
                    var site = await LazySerialization.GetAsync<SiteModel>(section.IdRoot);
                    if (site != null)
                    {
                        SiteInfosModel siteInfos = await site.GetSiteInfosAsync();
                        levelName = siteInfos.Name;
                    }
                }

                Levels.Add(new PickerLevelViewModel { Name = levelName, Section = section });
            }

            Parts.Clear();
            // The tiles are collected in a local list and added in one AddRange after the query.
            var tiles = new System.Collections.Generic.List<PlanPickerTileViewModelBase>();

            foreach (var part in await Database.Accessors.PartsAccessor.GetPartsBySectionAsync(section.Id))
            {
                PlanPickerTileViewModelBase partVM = null;

                // Only zone, bien and plan parts get a tile type, and each tile gets this picker
                // so it can drive navigation or selection.
                if (part is ZoneModel zone)
                    partVM = new PlanPickerZoneTileViewModel(zone, this);
                else if (part is BienModel bien)
                    partVM = new PlanPickerBienTileViewModel(bien, this);
                else if (part is PlanModel plan)
                    partVM = new PlanPickerPlanTileViewModel(plan, this);

                tiles.Add(partVM);
            }

            Parts.AddRange(tiles);

            IsSectionEmpty = !Parts.Any();

            OnPropertyChanged("CanGoBack");
            GoBackCommand.ChangeCanExecute();

            IsLoading = false;
        }

        public async Task<string> SelectPlanAsync(PartBaseModel startingSection)
        {
            // Must exist before the section loads, because a plan tile tapped afterwards completes
            // it.
            _tcs = new TaskCompletionSource<string>();

            var popup = new PlanPickerPopup(this);

            await DisplayPopupService.Instance.PushPopupAsync(popup);

            await LoadSectionAsync(startingSection);

            // Suspends here while the user browses, until a plan tile calls SetSelectedPlan.
            string selectedPlan = await _tcs.Task;

            await DisplayPopupService.Instance.ClosePopupAsync(popup);

            return selectedPlan;
        }

        public void SetSelectedPlan(string planId)
        {
            // TrySetResult keeps the first selection and ignores any later calls for the same
            // popup.
            _tcs.TrySetResult(planId);
        }
    }
}
