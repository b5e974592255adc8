/*
 * Carries a plan's information as one flat object. It covers reception and delivery status,
 * company and sale details, meter numbers, payment fields, representation, and the lists of lots,
 * owners, tenants, managers, handed-over items and extra info. Those lists use the same element
 * types that PlanInfosChanges tracks edits for.
 */
using System.Collections.Generic;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Livraison;

namespace BatMobile.Site.Obvobex.Synchronization
{
    public class PlanInfosDto
    {
        public string Id { get; set; }

        public string PhotoId { get; set; }
        
        public string NomComplet { get; set; }
        
        public string Nom { get; set; }
        
        /// <summary>
        /// Each status flag is paired with a date held as a string, and no format is enforced here.
        /// </summary>
        public bool Receptionne { get; set; }
        
        public string DateReception { get; set; }
        
        public bool Livre { get; set; }

        public string DateLivraison { get; set; }

        /// <summary>
        /// The company fields after this flag describe the selling company.
        /// </summary>
        public bool IsSCCV { get; set; }
		public string SocieteType { get; set; }
		public string RaisonSocial { get; set; }
		public string SiegeSocial { get; set; }
		public string Capital { get; set; }
		public string Siret { get; set; }
		public string DateActeDeVente { get; set; }
		public string Notaire { get; set; }
		public string AdresseActeDeVente { get; set; }

		public string BienType { get; set; }
		public string Numero { get; set; }

		/// <summary>
		/// The Numero, Client, Gestionnaire, ElementRemis and InfoComplementaire lists in this type
		/// match the pending-change lists in PlanInfosChanges one for one.
		/// </summary>
		public List<Numero> Biens { get; set; }
        
        public List<Client> Proprietaires { get; set; }
        
        public List<Client> Locataires { get; set; }
        
        public List<Gestionnaire> Gestionnaires { get; set; }
        
		/// <summary>
		/// Meter and supply identifiers are kept as plain strings.
		/// </summary>
		public string TypeResidence { get; set; }
		public string PdlEdf { get; set; }
		public string CompteurElec { get; set; }
		public string PceGaz { get; set; }
		public string CompteurGaz { get; set; }
		public string NumEau { get; set; }
		public string CompteurEau { get; set; }
		public string NumECS { get; set; }
		public string CompteurECS { get; set; }
        
		public string MontantTotal { get; set; }
		public string SoldeAPayer { get; set; }
		public string ModePaiement { get; set; }
		public string Banque { get; set; }
		public string Observations { get; set; }
        
		public List<ElementRemis.ElementRemis> ElementsRemis { get; set; }
        
		public string Destinataire { get; set; }
		/// <summary>
		/// Each representation or assistance flag is followed by the name and role fields that go
		/// with it.
		/// </summary>
		public bool IsRepresente { get; set; }
		public string RepresentantNom { get; set; }
		public string RepresentantFonction { get; set; }
		public bool IsAssiste { get; set; }
		public string AssistantNom { get; set; }
		public string AssistantFonction { get; set; }
		public bool OwnerEmailReceptionAgreement { get; set; }


		public List<InfoComplementaire> Complements { get; set; }
    }
}
