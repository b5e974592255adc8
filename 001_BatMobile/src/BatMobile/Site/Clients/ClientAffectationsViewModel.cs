/*
 * Holds a client and a plan and works out three flags about the client's Obvobex access, each
 * raising its own property-change notification so bound views refresh. LoadVMAsync computes them
 * in order: whether the feature is enabled for the plan's root, whether the client's affectations
 * contain the plan, and whether the module context may edit contacts. A null Plan makes all three
 * false. The toggle checks read false until LoadVMAsync has set CanEditObvobexContacts.
 */
namespace BatMobile.Site.Clients
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    using BatMobile.Site.Decoupage.Model;
    using SolbeRia.XForms.SDK.Utils;
    using BatMobile.Site.Obvobex.ClientsAffectations;
    using BatMobile.SkeletonImpl.Users;
    using BatMobile.Skeleton.Model;

    public class ClientAffectationsViewModel : ObservableObject
    {
        private readonly IAccessService _accessService;

        public ClientBase Client { get; }
        public PlanModel Plan { get; }

        public bool HasObvobexClientAccess { get; protected set; }
        public bool IsObvobexClientEnabled { get; protected set; }

        public bool CanEditObvobexContacts { get; protected set; }

        public ClientAffectationsViewModel(ClientBase client, PlanModel plan, IAccessService accessService)
        {
            _accessService = accessService;
            Plan = plan;
            Client = client;
        }

        private async Task ComputeObvobexClientsEnabledAsync()
        {
            // && short-circuits, so with a null Plan the helper is never awaited and the flag
            // stays false.
            IsObvobexClientEnabled = Plan != null
                && await ClientsAffectationsHelper.IsObvobexClientEnabledAsync(Plan.IdRoot);

            OnPropertyChanged(nameof(IsObvobexClientEnabled));
        }

        private async Task ComputeObvobexContactsRightsAsync()
        {
            CanEditObvobexContacts = Plan != null
                && await PermissionsController.CanEditObvobexContactsAsync(await Plan.GetSiteAsync(), _accessService.ModuleContext);

            OnPropertyChanged(nameof(CanEditObvobexContacts));
        }

        public async Task ComputeObvobexAccessAsync()
        {
            ClientAffectations clientAffectations = await ClientAffectations.GetClientAffectationsAsync(Client);

            // False when no affectations come back or Plan is null; otherwise true only if they
            // list Plan.Id, not the IdRoot used by the enabled check.
            HasObvobexClientAccess = clientAffectations != null && Plan != null && clientAffectations.ContainsPlan(Plan.Id);

            OnPropertyChanged(nameof(HasObvobexClientAccess));
        }

        public bool CanToggleObvobexClientAccess()
            => CanEditObvobexContacts && CanToggleObvobexClientAccessWithEmail();
        public bool CanToggleObvobexClientAccessWithEmail()
            => Tools.CheckEmailAddress(Client.Email) && !Client.Email.Any(Char.IsUpper);

        /// <summary>
        /// Each check is awaited before the next starts.
        /// </summary>
        public virtual async Task LoadVMAsync()
        {
            await ComputeObvobexClientsEnabledAsync();
            await ComputeObvobexAccessAsync();
            await ComputeObvobexContactsRightsAsync();
        }
    }
}
