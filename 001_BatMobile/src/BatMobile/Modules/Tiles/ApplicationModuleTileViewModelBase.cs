/*
 * Shared base for module tiles. It keeps the site, exposes the module's logo path as Icon, and
 * holds an IsEnabled flag with change notification. IsEnabled stays false until LoadVMAsync has
 * awaited the module's enabled check for the site.
 */
using BatMobile.SDK.Controls.Tooltip;
using BatMobile.Site;
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Modules.Tiles
{
    public abstract class ApplicationModuleTileViewModelBase : ModuleSettingsViewModel
    {
        public string Icon
        {
            get => Model.Module.ModuleToLogoPath();
        }

        protected SiteModel _site;

        private bool _isEnabled;

        /// <summary>
        /// Virtual so the derived tile can also refresh its command state when the value changes.
        /// </summary>
        public virtual bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public MutexAsyncCommand<VisualElement> OpenInfoTooltipCommand { get; set; }

        public ApplicationModuleTileViewModelBase(ModuleSettings model, SiteModel site)
            : base(model)
        {
            _site = site;
            OpenInfoTooltipCommand = new MutexAsyncCommand<VisualElement>(OpenTooltipInfoAsync);
        }

        /// <summary>
        /// Must be awaited after construction; the tile is disabled until this completes.
        /// </summary>
        public async Task LoadVMAsync()
        {
            IsEnabled = await Model.Module.IsEnabledAsync(_site);
        }

        public async Task OpenTooltipInfoAsync(VisualElement visualElement)
        {
            // Shows the license error tooltip anchored to the given visual element.
            await TooltipService.OpenTooltipAsync(Wording.Business.licenseErrorModuleTooltip, visualElement, 250d);
        }
    }
}
