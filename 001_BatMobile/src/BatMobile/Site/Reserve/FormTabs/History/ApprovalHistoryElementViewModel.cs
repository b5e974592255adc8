/*
 * Builds the display title of an approval history entry from its first approver's task and
 * company. The constructor sets a placeholder title. LoadVMAsync runs the base load and then
 * replaces the title with "(task / company) " followed by the cancelled or approved wording, and
 * raises a change notification so bound views refresh.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Assignation;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public class ApprovalHistoryElementViewModel : HistoryElementViewModel
	{
		public ApprovalHistoryElementViewModel(ApprovalHistoryElement historyElement)
			: base(historyElement)
		{
			Intitule = "...";
		}
		public override async Task LoadVMAsync()
		{
			await base.LoadVMAsync();
			if (_historyElement is ApprovalHistoryElement approvalHistoryElement)
			{
				// With no approvers, both lookups are skipped and the title becomes "( / ) " plus
				// the wording.
				TacheEntreprise firstApprover = approvalHistoryElement.Approvers.FirstOrDefault();
				ITacheChantier? tache = firstApprover != null ? await firstApprover.GetTacheAsync() : null;
				EntrepriseModel? entreprise = firstApprover != null ? await LazySerialization.GetAsync<EntrepriseModel>(firstApprover.IdEntreprise) : null;
				Intitule = $"({tache?.Label ?? string.Empty} / {entreprise?.Nom ?? string.Empty}) { (approvalHistoryElement.State == ApprovalHistoryState.Cancelled ? Wording.Business.hasCanceledApproval : Wording.Business.hasApproved) }";
				OnPropertyChanged(nameof(Intitule));
			}
		}
	}
}
