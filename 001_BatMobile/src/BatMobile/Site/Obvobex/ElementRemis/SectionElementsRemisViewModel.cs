/*
 * Adapts the item list to several PlanInfos. InitializeMatches shows only items that
 * KeepSharedItems, using ElementRemisComparer, finds across all plans' AdditionalElementRemis
 * lists. ApplyElementsRemisChanges runs once per editor, and an Added entry becomes a Modified one
 * in any plan that already holds an item with the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton.Edition;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    public class SectionElementsRemisViewModel : ElementsRemisViewModel
    {

        public SectionElementsRemisViewModel(Action invokeValuesChanged) : base(invokeValuesChanged)
        {
        }

        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            // ToList collects one AdditionalElementRemis list per plan before the shared items are
            // kept.
            ElementsRemis.AddRange(plansInfos.Select(pi => pi.AdditionalElementRemis)
                             .ToList()
                             .KeepSharedItems(new ElementRemisComparer())
                             .Select(er => new ElementRemisViewModel(er)));
        }

        public override void ApplyElementsRemisChanges(PlanInfosEditor planInfosEditor)
        {
            foreach (Tuple<ElementRemis, DocumentAction, ElementRemis> change in ElementsRemisHistory)
            {
                switch (change.Item2)
                {
                    case DocumentAction.Modified:
                        planInfosEditor.ModifyElementRemis(change.Item1, change.Item3);
                        break;
                    case DocumentAction.Added:
                        // Example: plan P1 already has an item with key K and P2 does not. Adding
                        // K modifies P1's existing item with the new state and adds K to P2.
                        ElementRemis elementRemisExist
                        = planInfosEditor.PlanInfos.AdditionalElementRemis.FirstOrDefault(er => er.HasSameKey(change.Item1));
                        if (elementRemisExist != null)
                        {
                            planInfosEditor.ModifyElementRemis(change.Item1, elementRemisExist);
                        }
                        else
                        {
                            planInfosEditor.AddElementRemis(change.Item1);
                        }
                        break;
                    case DocumentAction.Deleted:
                        planInfosEditor.DeleteElementRemis(change.Item1);
                        break;
                }
            }
        }

    }
}
