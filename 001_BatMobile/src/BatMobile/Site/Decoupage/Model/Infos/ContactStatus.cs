/*
 * Six-member enum numbered implicitly from zero, so Proprietaire is the default value.
 */
namespace BatMobile.Site.Decoupage.Model.Infos
{
    public enum ContactStatus
    {
        Proprietaire,
        Locataire,
        Gestionnaire,
        ProjectManager,
        PropertyManagementCompany,
        CoOwnershipMember,
    }
}
