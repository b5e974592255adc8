/*
 * Base view model for company-backed clients. It exposes the company and the company-free
 * identity, adds them to the bulk refresh, and copies through the ProfessionalClient copy so
 * Societe is carried over.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;

namespace BatMobile.Site.Clients
{
    public abstract class ProfessionalClientViewModelBase : ClientFinalViewModelBase
    {
        /// <summary>
        /// Null when Model is not a ProfessionalClient, because of the "as" cast.
        /// </summary>
        public ProfessionalClient ProfessionalModel { get { return Model as ProfessionalClient; } }

        public string SimpleIdentite { get { return ProfessionalModel.SimpleIdentite; } }

        public string Societe
        {
            get { return ProfessionalModel.Societe; }
            set { ProfessionalModel.Societe = value; OnPropertyChanged(nameof(Societe)); }
        }

        /// <summary>
        /// The residence context is always the main residence for professional clients.
        /// </summary>
        protected ProfessionalClientViewModelBase(ProfessionalClient professionalClient, PlanModel plan, IAccessService accessService) : base(professionalClient, plan, accessService, TypeResidence.ResidencePrincipale)
        {
        }

        public override void OnValuesChanged()
        {
            base.OnValuesChanged();
            OnPropertyChanged(nameof(Societe));
            OnPropertyChanged(nameof(SimpleIdentite));
        }

        /// <summary>
        /// Uses the ProfessionalClient copy, which copies Societe on top of the base fields, then
        /// refreshes all bindings including the two added here.
        /// </summary>
        public void Copy(ProfessionalClientViewModelBase client)
        {
            ProfessionalModel.Copy(client.ProfessionalModel);
            OnValuesChanged();
        }
    }
}
