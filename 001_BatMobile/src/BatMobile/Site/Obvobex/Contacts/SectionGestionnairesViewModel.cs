/*
 * Gathers the gestionnaires of several plans into one editable list and later writes the recorded
 * edits back into one plan. InitializeMatches fills the list from each plan's
 * AdditionalGestionnairesBiens. Edits made through the inherited commands are recorded in
 * GestionnairesHistory, and ApplyGestionnairesChanges replays that history through a
 * PlanInfosEditor. Plan entries are matched with ProfessionalClientComparer, and a matched entry
 * lends its Id to the edited entry before the editor is called. Editing and adding are blocked
 * while the owning tab's BienType is PARTIES_COMMUNES.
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

public class SectionGestionnairesViewModel : GestionnairesViewModel
{
    private readonly SectionContactsTabViewModel _sectionContactsTVM;
    
    /// <summary>
    /// This is evaluated on every read, so the commands follow the tab's current BienType rather
    /// than the value it had at construction.
    /// </summary>
    public override bool IsPartSharedAreas => _sectionContactsTVM.BienType == BienEnum.PARTIES_COMMUNES;

    
    public SectionGestionnairesViewModel(SectionContactsTabViewModel sectionContactsVM, Action invokeValuesChanged, IAccessService accessService) : base(invokeValuesChanged, accessService)
    {
        _sectionContactsTVM = sectionContactsVM;
        // Both can-execute checks need the base edit flag on and the section not to be shared
        // areas. The edit check ignores which entry it is given.
        EditGestionnaireCommand = new MutexAsyncCommand<GestionnaireViewModel>(EditGestionnaireAsync, _ => _isEditable && !IsPartSharedAreas);
        AddGestionnaireCommand = new MutexAsyncCommand(AddGestionnaireAsync, () => _isEditable && !IsPartSharedAreas);
    }

    /// <summary>
    /// Returns the first plan entry that ProfessionalClientComparer finds equal to oldClient, or
    /// null when none matches. When there is both a match and a newClient, newClient takes the
    /// match's Id, so the editor gets the edited values under the identity already stored in the
    /// plan.
    /// </summary>
    private Gestionnaire GetCorrespondingOldClientInPlanInfos(PlanInfos planInfos, Gestionnaire oldClient, Gestionnaire newClient = null)
    {
        var gestionnaireComparer = new ProfessionalClientComparer();
        var correspondingOldClient = planInfos.AdditionalGestionnairesBiens.FirstOrDefault(gest => gestionnaireComparer.Equals(gest, oldClient));
        if (correspondingOldClient != null && newClient != null)
        {
            newClient.Id = correspondingOldClient.Id;
        }

        return correspondingOldClient;
    }

    public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
    {
        // Each plan contributes one list, and ObvobexTools.KeepSharedItems reduces these lists
        // using the comparer. Each returned gestionnaire is wrapped with a null second argument
        // and the inherited access service.
        this.Gestionnaires.AddRange(ObvobexTools.KeepSharedItems(
                plansInfos.Select(pi => pi.AdditionalGestionnairesBiens).ToList(),
                new ProfessionalClientComparer())
            .Select(g => new GestionnaireViewModel(g, null, _accessService)));
    }

    #region ApplyChanges

    public override void ApplyGestionnairesChanges(PlanInfosEditor planInfosEditor)
    {
        // Changes are replayed in the order they were recorded. Each tuple holds the edited entry
        // (Item1), the action (Item2) and, for modifications, the entry used to find the plan's
        // copy (Item3). Actions with no case here are ignored.
        foreach (var change in GestionnairesHistory)
        {
            // Pour toutes les propriétés des gestionnaires.
            switch (change.Item2)
            {
                case DocumentAction.Modified:
                    // Il faut appliquer les modifications.
                    var oldClientModification = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item3, change.Item1);
                    // The lookup uses Item3 rather than the edited Item1, because Item1's values
                    // may no longer compare equal to what the plan holds.
                    planInfosEditor.ModifyGestionnaire(change.Item1, oldClientModification);
                    break;
                case DocumentAction.Added:
                    // Le gestionnaire a pu exister avant d'être supprimé dans l'édition, il faut vérifier s'il 
                    // existait auparavant dans le plan
                    var existingGestionnaire = planInfosEditor.PlanInfos.AdditionalGestionnairesBiens
                        .FirstOrDefault(er => er.IsEquivalentTo(change.Item1));
                    // This entry is found with IsEquivalentTo. The second lookup then matches it
                    // with the comparer and gives its Id to Item1, so the add becomes a change to
                    // the plan's existing entry.
                    if (existingGestionnaire != null)
                    {
                        // Le gestionnaire existe ! Il faut récupérer son ID..
                        var oldClientAdd = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, existingGestionnaire, change.Item1);
                        planInfosEditor.ModifyGestionnaire(change.Item1, oldClientAdd);
                    }
                    else
                    {
                        // On crée une copie du gestionnaire pour bien saisir l'ID.
                        var newGestionnaire = new Gestionnaire(IdFactory.CreateId(typeof(Gestionnaire)));
                        // The editor receives the new object built with a fresh Id, not the edited
                        // Item1 itself.
                        newGestionnaire.Copy(change.Item1);
                        planInfosEditor.AddGestionnaire(newGestionnaire);
                    }
                    break;
                case DocumentAction.Deleted:
                    // Il faut trouver le correspondant exact dans le plan puis le supprimer.
                    var oldClientSuppr = GetCorrespondingOldClientInPlanInfos(planInfosEditor.PlanInfos, change.Item1);
                    // Deletion matches on Item1 alone and moves no Id. When nothing in the plan
                    // matches, null is what gets passed to DeleteGestionnaire.
                    planInfosEditor.DeleteGestionnaire(oldClientSuppr);
                    break;
            }
        }
    }
    #endregion
}
