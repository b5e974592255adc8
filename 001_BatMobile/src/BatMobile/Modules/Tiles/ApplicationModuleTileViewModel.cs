/*
 * Tile whose OpenCommand first awaits CanOpenAsync, then calls GetNextPage and navigates through
 * the app view model when a page comes back. Both steps are virtual hooks for subclasses. Here CR
 * opens the minutes list and GED opens the document page. Any other module yields null, so tapping
 * does nothing.
 */
using BatMobile.Site;
using BatMobile.Site.CompteRendu.Views.MinutesList;
using BatMobile.Site.GED.Views;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;

namespace BatMobile.Modules.Tiles
{
    public class ApplicationModuleTileViewModel : ApplicationModuleTileViewModelBase
    {
        public MutexAsyncCommand OpenCommand { get; set; }

        public override bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                base.IsEnabled = value;
                // Re-evaluates CanExecute so the command follows IsEnabled; the null check covers
                // a set made before the constructor assigns OpenCommand.
                OpenCommand?.ChangeCanExecute();
            }
        }

        public ApplicationModuleTileViewModel(ModuleSettings model, SiteModel site)
            : base(model, site)
        {
            // IsEnabled serves as the can-execute predicate.
            OpenCommand = new MutexAsyncCommand(OpenAsync, () => IsEnabled);
        }

        private async Task OpenAsync()
        {
            if (await CanOpenAsync())
            {
                PageSkeleton nextPage = GetNextPage();

                // A null page means there is no destination for this module.
                if (nextPage != null)
                {
                    await AppViewModel.Instance.NavigateAsync(nextPage);
                }
            }
        }

        protected virtual Task<bool> CanOpenAsync() => Task.FromResult(true);

        protected virtual PageSkeleton GetNextPage()
        {
            switch (Model.Module)
            {
                case ApplicationModule.CR:
                    return new MinutesListPage(new MinutesListViewModel(_site));
                case ApplicationModule.GED:
                    return new GedPage(new GedViewModel(_site, "\\", true));
                default:
                    return null;
            }
        }
    }
}
