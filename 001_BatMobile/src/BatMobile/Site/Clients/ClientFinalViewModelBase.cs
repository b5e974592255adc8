/*
 * Extends the client view model with an affectations view model that is built from the same model,
 * plan and access service, and that is loaded when this view model loads.
 */
using System;
using BatMobile.Site.Decoupage.Model;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model.Infos;

namespace BatMobile.Site.Clients
{
    public class ClientFinalViewModelBase : ClientViewModelBase
    {
        public ClientAffectationsViewModel ClientAffectationsVM { get; set; }
        protected PlanModel _plan;
        protected IAccessService _accessService;

        /// <summary>
        /// The plan and access service are kept in protected fields for subclasses, and also passed
        /// unchanged to ClientAffectationsViewModel, so a null plan from a subclass reaches it as
        /// null.
        /// </summary>
        public ClientFinalViewModelBase(ClientBase model, PlanModel plan, IAccessService accessService, TypeResidence typeResidenceContext = TypeResidence.ResidencePrincipale) : base(model, typeResidenceContext)
        {
            _plan = plan;
            _accessService = accessService;
            ClientAffectationsVM = new ClientAffectationsViewModel(model, plan, accessService);
        }

        /// <summary>
        /// Replaces the base no-op load, so awaiting this awaits the affectations view model's own
        /// loading.
        /// </summary>
        public async override Task LoadVMAsync()
        {
            await ClientAffectationsVM.LoadVMAsync();
        }
    }
}
