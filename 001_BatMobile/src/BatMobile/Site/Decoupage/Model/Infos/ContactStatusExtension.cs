/*
 * Maps a contact status to its display text from the Business wording, where the owner label also
 * depends on the residence type.
 */
using BatMobile.Wording;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    public static class ContactStatusExtension
    {
        /// <summary>
        /// typeResidence only affects Proprietaire; omitting it gives the ResidencePrincipale
        /// behaviour.
        /// </summary>
        public static string StatusToString(this ContactStatus cs, TypeResidence typeResidence = TypeResidence.ResidencePrincipale)
        {
            switch (cs)
            {
                case ContactStatus.Proprietaire:
                    // Only Psla residences swap the owner label for the accessing-tenant wording.
                    return typeResidence == TypeResidence.Psla ? Business.locataireAccedant : Business.contactProprietaire;
                case ContactStatus.Locataire:
                    return Business.contactLocataire;
                case ContactStatus.Gestionnaire: return Business.contactGestionnaire;
                case ContactStatus.ProjectManager: return Business.projectManagerClient;
                case ContactStatus.PropertyManagementCompany: return Business.propertyManagementCompany;
                case ContactStatus.CoOwnershipMember: return Business.coOwnershipBoardMember;
                // Any status without a case here yields an empty string instead of throwing.
                default: return string.Empty;
            }
        }
    }
}
