namespace BatMobile.Licenses
{
    /// <summary>
    /// Marks a stored record of an organisation's licences, as read by a LicensesServiceBase.
    /// </summary>
    public interface IOrganizationLicensesDto
    {
    }
}
