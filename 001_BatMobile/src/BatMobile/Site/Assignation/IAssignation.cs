/*
 * Ties a contact, an entreprise and a tache together by their ids.
 */
namespace BatMobile.Site.Assignation
{
	public interface IAssignation
	{
		string ContactId { get; }
		string EntrepriseId { get; }
		string TacheId { get; }
	}
}
