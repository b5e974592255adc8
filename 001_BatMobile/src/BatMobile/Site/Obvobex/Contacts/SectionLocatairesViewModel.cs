/*
 * Collects the locataires of several plans into one editable list and replays its edit history
 * onto a single plan. InitializeMatches builds the list from each plan's AdditionalLocataires. The
 * inherited commands record changes in LocatairesHistory, and ApplyLocatairesChanges turns each
 * recorded change into an add, modify or delete call on a PlanInfosEditor. ClientBaseComparer
 * decides which plan entry corresponds to an edited one, and that entry's Id is carried over
 * before modifications are sent. Editing is blocked while the owning tab's BienType is
 * PARTIES_COMMUNES.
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

public class SectionLocatairesViewModel : LocatairesViewModel
{
    private readonly SectionContactsTabViewModel _sectionContactsTVM;
    
    /// <summary>
    /// This is read live from the tab view model, so the can-execute checks follow later changes of
    /// BienType.
    /// </summary>
    public override bool IsPartSharedAreas => _sectionContactsTVM.BienType == BienEnum.PARTIES_COMMUNES;

    
    /// <summary>
    /// Unlike the other sections, no access service is passed to the base here. InitializeMatches
    /// still reads the inherited _accessService field.
    /// </summary>
    public SectionLocatairesViewModel(SectionContactsTabViewModel sectionContactsVM, Action invokeValuesChanged) : base(invokeValuesChanged)
    {
        _sectionContactsTVM = sectionContactsVM;
        // The edit and add commands both need the base edit flag on and a section other than
        // shared areas.
        EditLocataireCommand = new MutexAsyncCommand<ClientViewModel>(EditLocataireAsync, _ => _isEditable && !IsPartSharedAreas);
        AddLocataireCommand = new MutexAsyncCommand(AddLocataireAsync, () => _isEditable && !IsPartSharedAreas);
    }

    /// <summary>
    /// Looks in AdditionalLocataires for the first client equal to oldClient under
    /// ClientBaseComparer and returns it, or null. When newClient is given and a match exists,
    /// newClient.Id is overwritten with the match's Id, so later editor calls refer to the stored
    /// tenant.
    /// </summary>
    private Client GetCorrespondingOldClientInPlanInfos(PlanInfos planInfos, Client oldClient, Client newClient = null)
    {
        var clientComparer = new ClientBaseComparer();
        var correspondingOldClient = planInfos.AdditionalLocataires.FirstOrDefault(client => clientComparer.Equals(client, oldClient));
        if (correspondingOldClient != null && newClient != null)
        {
            newClient.Id = correspondingOldClient.Id;
        }

        return correspondingOldClient;
    }

    public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
    {
        // One list per plan goes to ObvobexTools.KeepSharedItems with ClientBaseComparer. Each
        // result is wrapped with TypeResidence.ResidencePrincipale, whatever the tab's residence
        // type is.
        this.Locataires.AddRange(ObvobexTools.KeepSharedItems(
                plansInfos.Select(pi => pi.AdditionalLocataires).ToList(),
                new ClientBaseComparer())
            .Select(c => new ClientViewModel(c, null, _accessService, TypeResidence.ResidencePrincipale)));
    }

    #region ApplyChanges

    public override void ApplyLocatairesChanges(PlanInfosEditor planInfosEditor)
    {
        // The history is walked in recorded order. Item1 is the edited client, Item2 the action,
        // and Item3 the client used to locate a modified entry in the plan.
        foreach (var change in LocatairesHistory)
        {
            // Pour toutes les propriétés des locataires.
            switch (change.Item2)
            {
                case DocumentAction.Modified:
                    // Il faut appliquer les modifications.
                    var oldClientModification = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item3, change.Item1);
                    // The plan entry is found through Item3, not the edited Item1, whose changed
                    // values may no longer match the stored client.
                    planInfosEditor.ModifyLocataire(change.Item1, oldClientModification);
                    break;
                case DocumentAction.Added:
                    // Le locataire a pu exister avant d'être supprimé dans l'édition, il faut vérifier s'il 
                    // existait auparavant dans le plan
                    var existingLocataire = planInfosEditor.PlanInfos.AdditionalLocataires
                        .FirstOrDefault(er => er.IsEquivalentTo(change.Item1));
                    // Equivalence is tested here with IsEquivalentTo. The follow-up lookup uses
                    // the comparer and copies the stored Id onto Item1, so a re-added tenant
                    // updates the existing plan entry.
                    if (existingLocataire != null)
                    {
                        // Le locataire existe ! Il faut récupérer son ID..
                        var oldClientAdd = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, existingLocataire, change.Item1);
                        planInfosEditor.ModifyLocataire(change.Item1, oldClientAdd);
                    }
                    else
                    {
                        // On crée une copie du locataire pour bien saisir l'ID.
                        var newLocataire = new Client(IdFactory.CreateId(typeof(Client)));
                        // Only this freshly identified copy is handed to AddLocataire. Item1 is
                        // not passed to the editor.
                        newLocataire.Copy(change.Item1);
                        planInfosEditor.AddLocataire(newLocataire);
                    }
                    break;
                case DocumentAction.Deleted:
                    // Il faut trouver le correspondant exact dans le plan puis le supprimer.
                    var oldClientSuppr = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item1);
                    // No Id is transferred for deletions. If no stored tenant matches Item1,
                    // DeleteLocataire receives null.
                    planInfosEditor.DeleteLocataire(oldClientSuppr);
                    break;
            }
        }
    }
    #endregion
}
