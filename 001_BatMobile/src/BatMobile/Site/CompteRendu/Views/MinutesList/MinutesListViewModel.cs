/*
 * Shows a site's minutes: on load it checks edit permission for the CR module, fetches the site's
 * minutes that are not flagged ToDelete, loads a SiteMinuteViewModel for each and adds them newest
 * first. The commands open a minute in the minute menu, create one through a popup and then open
 * it, or delete one after the user confirms. Sorting rebuilds the collection by name or by
 * descending date and remembers the chosen sort, so a newly created minute is placed by it. On
 * return from navigation, the last opened minute is refreshed, and it is removed if the returned
 * parameter reports it deleted.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Modules;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Site.CompteRendu.Views.MinutesList.MinuteCreation;

namespace BatMobile.Site.CompteRendu.Views.MinutesList
{
    public class MinutesListViewModel : PageSkeletonViewModelBase
    {
        private SiteModel _site;
        private DropDownItem _currentSort;
        private bool _isEmpty;
        private bool _canProfileEdit;
        /// <summary>
        /// Set by OpenCRAsync and cleared at the end of ReverseLoadVMAsync, so it only holds the
        /// item opened from this page and not yet returned from.
        /// </summary>
        private SiteMinuteViewModel _lastOpendedCR;

        public ObservableCollectionExtended<SiteMinuteViewModel> Minutes { get; set; }
        public override string Title => Wording.Minutes.comptesRendus;
        public override string NavigationId => "CRlist";
        public string IdRoot => _site.Id;

        #region Commands
        public MutexAsyncCommand<SiteMinuteViewModel> OpenCRCommand { get; private set; }
        public MutexAsyncCommand CreateCRCommand { get; private set; }
        public MutexAsyncCommand<SiteMinuteViewModel> DeleteCRCommand { get; private set; }
        #endregion

        public ObservableCollection<DropDownItem> SortActions { get; private set; }

        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { _isEmpty = value; OnPropertyChanged(nameof(IsEmpty)); }
        }

        public bool CanProfileEdit
        {
            get { return _canProfileEdit; }
            set
            {
                _canProfileEdit = value;
                OnPropertyChanged(nameof(CanProfileEdit));
                // The create and delete commands read CanProfileEdit in their can-execute checks,
                // so they must be re-evaluated whenever it changes.
                CreateCRCommand.ChangeCanExecute();
                DeleteCRCommand.ChangeCanExecute();
            }
        }


        public MinutesListViewModel(SiteModel site) : base(true)
        {
            Minutes = new ObservableCollectionExtended<SiteMinuteViewModel>();

            OpenCRCommand = new MutexAsyncCommand<SiteMinuteViewModel>(OpenCRAsync);
            CreateCRCommand = new MutexAsyncCommand(CreateCRAsync, () => CanProfileEdit);
            DeleteCRCommand = new MutexAsyncCommand<SiteMinuteViewModel>(DeleteCRAsync, (minuteVM) => CanProfileEdit);

            SortActions = new ObservableCollection<DropDownItem>
            {
                new DropDownItem(Wording.Skeleton.name, new Command(SortByName)),
                new DropDownItem(Wording.Business.creationDate, new Command(SortByDate))
            };
            // Date sort is the default, matching the descending-date order that LoadVMAsync
            // applies.
            _currentSort = SortActions[1];

            _site = site;
        }

        private async Task DeleteCRAsync(SiteMinuteViewModel minuteVM)
        {
            if (await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Minutes.confirmDeleteMinute, Wording.Skeleton.yes, Wording.Skeleton.cancel))
            {
                // The item leaves the visible list before DeleteAsync and SaveForRemove run, so
                // the list updates without waiting on storage.
                Minutes.Remove(minuteVM);
                IsEmpty = !Minutes.Any();
                await minuteVM.SiteMinute.DeleteAsync().NoSync();
                await minuteVM.SiteMinute.SaveForRemove().NoSync();
            }
        }

        private void SortByName()
        {
            var sortedMinutes = Minutes.OrderBy(m => m.Name).ToList();
            // Clearing and re-adding keeps the same collection instance, since the Minutes setter
            // raises no change notification.
            Minutes.Clear();
            Minutes.AddRange(sortedMinutes);
            _currentSort = SortActions[0];
        }

        private void SortByDate()
        {
            var sortedMinutes = Minutes.OrderByDescending(m => m.Date).ToList();
            Minutes.Clear();
            Minutes.AddRange(sortedMinutes);
            _currentSort = SortActions[1];
        }

        private async Task CreateCRAsync()
        {
            // The popup receives all site minute templates. A null or empty title from it is
            // treated as a cancel, and nothing is created.
            var creationResult = await new MinuteCreationEditionPopupViewModel(await ReferentielAccessor.GetAllSiteMinuteTemplatesAsync()).CreateNewCompteRenduAsync();

            if (!string.IsNullOrEmpty(creationResult.title))
            {
                IsLoading = true;
                var newMinute = await MinuteCreationHelper.CreateNewMinuteAsync(_site.Id, creationResult.title, creationResult.template);
                var newMinuteVM = new SiteMinuteViewModel(newMinute, DeleteCRCommand, CanProfileEdit);
                Minutes.Add(newMinuteVM);
                await newMinuteVM.LoadVMAsync();
                // Re-runs the last chosen sort so that the appended minute moves into place. For
                // example, under date sort it goes to the top when its Date is the newest.
                _currentSort.Command.Execute(null);
                IsLoading = false;
                IsEmpty = false;
                await OpenCRAsync(newMinuteVM);
            }
        }

        private async Task OpenCRAsync(SiteMinuteViewModel vm)
        {
            _lastOpendedCR = vm;
            await AppViewModel.Instance.NavigateAsync(new Views.MinuteMenu.MinuteMenuPage(new MinuteMenuViewModel(vm, _site)));
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // Permission is fetched first because each SiteMinuteViewModel built below takes
            // CanProfileEdit at construction.
            CanProfileEdit = await PermissionsController.CanEditModuleAsync(_site, ApplicationModule.CR);

            var minutes = new List<SiteMinuteViewModel>();

            foreach (var minute in (await MinutesAccessor.GetMinutesBySiteAsync(_site.Id)).Where(min => !min.ToDelete))
            {
                var vm = new SiteMinuteViewModel(minute, DeleteCRCommand, CanProfileEdit);
                await vm.LoadVMAsync();
                minutes.Add(vm);
            }

            // Each minute is loaded one at a time, then all are added newest first in a single
            // AddRange.
            Minutes.AddRange(minutes.OrderByDescending(m => m.Date));

            IsEmpty = !Minutes.Any();
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            await base.ReverseLoadVMAsync(returnedData, ct);
            if (_lastOpendedCR != null)
                _lastOpendedCR.RefreshUpdatedValuesFromList();

            if (returnedData is MinuteDeletedParameter deletedParameter)
            {
                // The minute is removed only when the deleted parameter's id matches the minute
                // opened from this page.
                if (_lastOpendedCR.SiteMinute.Id == deletedParameter.SiteMinuteId)
                {
                    Minutes.Remove(_lastOpendedCR);
                    IsEmpty = !Minutes.Any();
                }
            }
            // Cleared so that a later return from another page does not refresh or remove this
            // item again.
            _lastOpendedCR = null;
        }
    }
}
