/*
 * Maps a contractor type to its wording label; ProjectManager and any unmatched value share the
 * prime contractor label.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	public static class ContractorTypeExtensions
	{
		public static string ValueToString(this ContractorType type)
		{
			switch (type)
			{
				case ContractorType.ProjectOwner:
					return Wording.Business.contractingAuthority;
				case ContractorType.GeneralContractor:
					return Wording.Business.generalContractor;
				default:
				case ContractorType.ProjectManager:
					return Wording.Business.primeContractor;
			}
		}
	}
}
