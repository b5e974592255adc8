/*
 * Merges the proprietaires of several plans into one editable list and later applies the edits
 * made to it onto a single plan. InitializeMatches builds the list from each plan's
 * AdditionalProprietaires. The inherited commands record changes in ProprietairesHistory, which
 * ApplyProprietairesChanges replays through a PlanInfosEditor as add, modify or delete calls.
 * ClientBaseComparer pairs edited entries with stored ones, whose Id is copied over first. The
 * owning tab supplies both the residence type used when editing and the BienType that blocks edits
 * for shared areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Contacts;

public class SectionProprietairesViewModel : ProprietairesViewModel
{
    private readonly SectionContactsTabViewModel _sectionContactsTVM;

    /// <summary>
    /// This is re-evaluated on each access, so it always reflects the tab's current BienType.
    /// </summary>
    public override bool IsPartSharedAreas => _sectionContactsTVM.BienType == BienEnum.PARTIES_COMMUNES;

    public SectionProprietairesViewModel(SectionContactsTabViewModel sectionContactsTVM, Action invokeValuesChanged, IAccessService accessService) : base(invokeValuesChanged, accessService)
    {
        _sectionContactsTVM = sectionContactsTVM;
        // The tab's TypeResidence is read each time a command runs, not captured once in the
        // constructor. Both can-execute checks need the base edit flag and a section other than
        // shared areas.
        EditProprietaireCommand = new MutexAsyncCommand<ClientViewModel>(async cvm => await EditProprietaireAsync(cvm, _sectionContactsTVM.TypeResidence), _ => _isEditable && !IsPartSharedAreas);
        AddProprietaireCommand = new MutexAsyncCommand(async () => await AddProprietaireAsync( _sectionContactsTVM.TypeResidence), () => _isEditable && !IsPartSharedAreas);
    }

    /// <summary>
    /// Finds the first AdditionalProprietaires entry equal to oldClient under ClientBaseComparer
    /// and returns it, or null. When both newClient and a match exist, newClient takes the match's
    /// Id so the editor can line the two up.
    /// </summary>
    private Client GetCorrespondingOldClientInPlanInfos(PlanInfos planInfos, Client oldClient, Client newClient = null)
    {
        var clientComparer = new ClientBaseComparer();
        var correspondingOldClient = planInfos.AdditionalProprietaires.FirstOrDefault(client => clientComparer.Equals(client, oldClient));
        if (correspondingOldClient != null && newClient != null)
        {
            newClient.Id = correspondingOldClient.Id;
        }

        return correspondingOldClient;
    }

    public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
    {
        // Each plan gives one list to ObvobexTools.KeepSharedItems. Each returned owner is wrapped
        // with the tab's TypeResidence as it is at the time of this call.
        this.Proprietaires.AddRange(ObvobexTools.KeepSharedItems(
                plansInfos.Select(pi => pi.AdditionalProprietaires).ToList(),
                new ClientBaseComparer())
            .Select(c => new ClientViewModel(c, null, _accessService, _sectionContactsTVM.TypeResidence)));
    }

    #region ApplyChanges

    public override void ApplyProprietairesChanges(PlanInfosEditor planInfosEditor)
    {
        // Recorded changes are replayed in order. Item1 is the edited owner, Item2 the action, and
        // Item3 the owner used to find a modified entry in the plan.
        foreach (var change in ProprietairesHistory)
        {
            // Pour toutes les propriétés des propriétaires.
            switch (change.Item2)
            {
                case DocumentAction.Modified:
                    // Il faut appliquer les modifications.
                    var oldClientModification = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item3, change.Item1);
                    // Item3 is used for the lookup because the edited Item1 may have changed
                    // fields that ClientBaseComparer checks. The match's Id is then written onto
                    // Item1.
                    planInfosEditor.ModifyProprietaire(change.Item1, oldClientModification);
                    break;
                case DocumentAction.Added:
                    // Le propriétaire a pu exister avant d'être supprimé dans l'édition, il faut vérifier s'il 
                    // existait auparavant dans le plan
                    var existingProprietaire = planInfosEditor.PlanInfos.AdditionalProprietaires
                        .FirstOrDefault(er => er.IsEquivalentTo(change.Item1));
                    // A plan owner that IsEquivalentTo Item1 means the add should update that
                    // entry. Its Id is first moved onto Item1 through the comparer-based lookup.
                    if (existingProprietaire != null)
                    {
                        // Le propriétaire existe ! Il faut récupérer son ID..
                        var oldClientAdd = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, existingProprietaire, change.Item1);
                        planInfosEditor.ModifyProprietaire(change.Item1, oldClientAdd);
                    }
                    else
                    {
                        // On crée une copie du propriétaire pour bien saisir l'ID.
                        var newProprietaire = new Client(IdFactory.CreateId(typeof(Client)));
                        // The editor receives the new object carrying a freshly generated Id,
                        // while Item1 stays outside the plan.
                        newProprietaire.Copy(change.Item1);
                        planInfosEditor.AddProprietaire(newProprietaire);
                    }
                    break;
                case DocumentAction.Deleted:
                    // Il faut trouver le correspondant exact dans le plan puis le supprimer.
                    var oldClientSuppr = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item1);
                    // Deletion looks up Item1 directly and transfers no Id. When nothing matches,
                    // the value passed to DeleteProprietaire is null.
                    planInfosEditor.DeleteProprietaire(oldClientSuppr);
                    break;
            }
        }
    }
    #endregion
}
