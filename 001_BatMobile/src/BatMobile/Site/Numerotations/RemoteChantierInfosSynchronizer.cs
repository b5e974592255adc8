/*
 * Renumbers a site's pending reserves and audit elements in one pass against the remote counters.
 * It gathers item groups from both services, totals how many numbers each counter needs, and
 * reserves them through NumerotationService. It then works back from the returned counters to the
 * first number of each block and hands numbers out in order. The renumbered items and the returned
 * numerotation are saved in one bulk import.
 */
namespace BatMobile.Site.Numerotations
{
    using BatMobile.Modules;
    using BatMobile.Site.Audit;
    using BatMobile.Site.Reserve;
    using BatMobile.Skeleton.Save;
    using BatMobile.Synchronization.Services;
    using BatMobile.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class RemoteChantierInfosSynchronizer 
    {

        #region Constructors

        public RemoteChantierInfosSynchronizer()
        {
        }

        #endregion Constructors

        public async Task ComputeCloudNumerotationAsync(SiteModel site)
        {
            List<ISavable> toSave = new List<ISavable>();
            Numerotation plansInfos = new Numerotation(site.Id, "");
            int nbReserve = 0;
            List<ItemsToNumber> itemsGroups = new List<ItemsToNumber>();
            GlobalReserveAccessService globalReserveAccess = new GlobalReserveAccessService(new ModuleContext());
            itemsGroups.AddRange(await globalReserveAccess.GetReservesToComputeAsync(site).NoSync());

            GlobalAuditAccessService globalAuditElementsAccessService = new GlobalAuditAccessService();
            itemsGroups.AddRange(await globalAuditElementsAccessService.GetAuditElementsToComputeAsync(site).NoSync());

            NumerotationService numerotationService = new NumerotationService(site.Id);

            // When no group holds any item, nothing is reserved, and the current numerotation is
            // fetched and saved as it is.
            if (itemsGroups.SelectMany(item => item.Items).Any())
            {
                foreach (ItemsToNumber group in itemsGroups)
                {
                    // A blank NumerotationId means the site-wide counter; otherwise the count is
                    // added to the per-plan counter keyed by ParentId and then NumerotationId.
                    if (string.IsNullOrWhiteSpace(group.NumerotationId))
                        nbReserve += group.Items.Count();
                    else
                        plansInfos.IncrementCurrentNumber(group.NumerotationId, group.ParentId, group.Items.Count());
                }

                Numerotation newNumerotation = await numerotationService.PutRemoteInfosAsync(nbReserve, plansInfos.Counters).NoSync();
                // The returned global value is taken as the last reserved number: 15 returned for
                // 3 requested gives 13, so the items get 13, 14 and 15.
                int startingReserveNumber = newNumerotation.GetCurrentNumber() - nbReserve + 1;
                Numerotation startingPlansInfos = new Numerotation(newNumerotation);

                // ToList snapshots both levels so the values can be rewritten while looping.
                foreach (KeyValuePair<string, Dictionary<string, int>> plan in startingPlansInfos.Counters.ToList())
                {
                    foreach (KeyValuePair<string, int> info in plan.Value.ToList())
                    {
                        if (plansInfos.Counters.ContainsKey(plan.Key) && plansInfos.Counters[plan.Key].ContainsKey(info.Key))
                        {
                            // The same derivation applies per counter: 10 returned for 4 requested
                            // becomes 7, and counters that were not requested keep the returned
                            // value.
                            startingPlansInfos.Counters[plan.Key][info.Key] = startingPlansInfos.Counters[plan.Key][info.Key] -
                                                                              plansInfos.Counters[plan.Key][info.Key] + 1;
                        }
                    }
                }

                foreach (ItemsToNumber group in itemsGroups)
                {
                    // Sorting each group by its old Number before numbering keeps the items in
                    // their previous relative order.
                    foreach (IUniqueNumber item in group.Items.OrderBy(i => i.Number))
                    {
                        if (string.IsNullOrWhiteSpace(group.NumerotationId))
                        {
                            item.Number = startingReserveNumber++;
                            item.Suffixe = string.Empty;
                        }
                        else
                        {
                            // A key missing from the returned counters reads as 1 and counts up
                            // from there.
                            item.Number = startingPlansInfos.GetCurrentNumber(
                                group.NumerotationId,
                                group.ParentId);
                            startingPlansInfos.IncrementCurrentNumber(
                                group.NumerotationId,
                                group.ParentId, 1);
                            item.Suffixe = string.Empty;
                        }
                        // Every item must also implement ISavable, or this cast throws.
                        toSave.Add((ISavable)item);
                    }
                }
                toSave.Add(newNumerotation);
            }
            else
                toSave.Add(await numerotationService.GetNumerotationAsync().NoSync());

            await GenericSaver.SaveOrUpdateBulkForImport(toSave).NoSync();
        }
    }
}
