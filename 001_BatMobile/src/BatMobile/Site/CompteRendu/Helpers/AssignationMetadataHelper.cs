/*
 * Builds and reconciles the attendance entries (task, entreprise, optional contact) that a site
 * minute keeps for lots and for roles. GetLotsPresences and GetRolesPresences read the site's
 * current prestataires or intervenants through the accessors. The New and Obsolete methods compare
 * that live list with the entries stored in SiteMinuteInfos through TargetSame, and the
 * SiteMinute…Async methods union the stored list with the new entries. A second path starts from a
 * list of AssignationModel: GetMetadata keeps stored entries that a valid assignation still
 * matches, and GetNewMetadata adds entries for assignations not yet stored. New entries get
 * Diffusion set to false whenever the matching notes section of the minute is not visible.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Referentiel.Contact;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;

namespace BatMobile.Site.CompteRendu.Helpers
{

    public static class AssignationMetadataHelper
	{
        /// <summary>
        /// Returns an empty list when the site can't be loaded or the accessor returns null; the
        /// loaded site serves only as this existence check.
        /// </summary>
        public static async Task<IEnumerable<AssignationMetadata>> GetLotsPresences(string siteId)
        {
            var assignations = new List<AssignationMetadata>();
            var site = await LazySerialization.GetAsync<SiteModel>(siteId);
            if (site != null)
            {

                var prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(siteId);
                if (prestataires != null)
                    foreach (var prestataire in prestataires)
                    {
                        var lot = await prestataire.GetLotAsync().NoSync();
                        // Prestataires whose lot can't be loaded, or whose lot belongs to a root
                        // other than siteId, are skipped entirely, so they produce neither a
                        // contact entry nor an entreprise entry.
                        if (lot != null && string.Equals(siteId, lot.IdRoot))
                        {
                            var contact = await ContactAccessor.GetContactAsync(prestataire.ContactId).NoSync();
                            if (contact != null)
                            {
                                // A contact entry is added only while the contact still exists,
                                // but the entreprise entry below is considered either way.
                                assignations.Add(new AssignationMetadata(prestataire.LotId, prestataire.EntrepriseId, prestataire.ContactId));
                            }
                            // Adds a contact-less entry for this lot and entreprise unless
                            // IsEntrepriseMetadata already reports a match for them among the
                            // entries collected so far.
                            if (assignations.Any(assign => assign.IsEntrepriseMetadata(prestataire.EntrepriseId, prestataire.LotId)) == false)
                            {
                                assignations.Add(new AssignationMetadata(prestataire.LotId, prestataire.EntrepriseId, null));
                            }
                        }

                    }
            }
            return assignations;
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetSiteMinuteLotsPresencesAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos)
        {
            // Union drops duplicates according to AssignationMetadata's equality, and the stored
            // entries come first in the result.
            return siteMinuteInfos.LotsMetadata.Union(await GetNewLotsPresences(siteMinute, siteMinuteInfos));
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetNewLotsPresences(SiteMinute siteMinute, SiteMinuteInfos minuteInfos)
        {
            var existingPresences = minuteInfos.LotsMetadata;
            // The live list is read for the minute's root site id, and entries already stored (as
            // TargetSame decides) are removed from it.
            var allLotsPresences = await GetLotsPresences(minuteInfos.IdRoot).NoSync();
            var newLotsPresences = GetMissingItems(existingPresences, allLotsPresences);
            var suiviLotsSection = await siteMinute.GetLotsNotesAsync().NoSync();
            // The mutation persists because GetMissingItems returns a materialized list, so the
            // returned objects carry Diffusion = false; stored entries are left unchanged.
            if (suiviLotsSection.IsVisible == false)
                newLotsPresences.ForEach(presence => presence.Diffusion = false);
            return newLotsPresences;
        }

        /// <summary>
        /// Returns the stored entries whose target no longer appears in the site's current lot
        /// assignments.
        /// </summary>
        public static async Task<IEnumerable<AssignationMetadata>> GetObsoleteLotsPresences(SiteMinuteInfos minuteInfos)
        {
            var existingPresences = minuteInfos.LotsMetadata;
            var allLotsPresences = await GetLotsPresences(minuteInfos.IdRoot).NoSync();
            return GetObsoleteItems(existingPresences, allLotsPresences);
        }

        /// <summary>
        /// Same construction as GetLotsPresences but for intervenants and their roles: one entry
        /// per existing contact, plus an entreprise entry per role and entreprise unless one
        /// already matches.
        /// </summary>
        public static async Task<IEnumerable<AssignationMetadata>> GetRolesPresences(string siteId)
        {
            List<AssignationMetadata> assignations = new List<AssignationMetadata>();
            var site = await LazySerialization.GetAsync<SiteModel>(siteId).NoSync();
            if (site != null)
            {
                var intervenants = await AssignationsAccessor.GetIntervenantsByChantierAsync(siteId).NoSync();
                if (intervenants != null)
                    foreach (var intervenant in intervenants)
                    {
                        var role = await intervenant.GetRoleAsync().NoSync();
                        if (role != null && string.Equals(siteId, role.IdRoot))
                        {
                            var contact = await ContactAccessor.GetContactAsync(intervenant.ContactId).NoSync();
                            if (contact != null)
                            {
                                assignations.Add(new AssignationMetadata(intervenant.RoleId, intervenant.EntrepriseId, intervenant.ContactId));
                            }
                            if (assignations.Any(assign => assign.IsEntrepriseMetadata(intervenant.EntrepriseId, intervenant.RoleId)) == false)
                            {
                                assignations.Add(new AssignationMetadata(intervenant.RoleId, intervenant.EntrepriseId, null));
                            }

                        }
                    }
            }
            return assignations;
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetSiteMinuteRolesPresencesAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos)
        {
            return siteMinuteInfos.RolesMetadata.Union(await GetNewRolesPresences(siteMinute, siteMinuteInfos));
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetNewRolesPresences(SiteMinute siteMinute, SiteMinuteInfos minuteInfos)
        {
            var existingPresences = minuteInfos.RolesMetadata;
            var allRolesPresences = await GetRolesPresences(minuteInfos.IdRoot).NoSync();
            var newRolesPresences = GetMissingItems(existingPresences, allRolesPresences);
            var coordinationSection = await siteMinute.GetRolesNotesAsync().NoSync();
            // Visibility of the roles notes section decides Diffusion for new role entries, in the
            // same way the lots notes section does for lots.
            if (coordinationSection.IsVisible == false)
                newRolesPresences.ForEach(presence => presence.Diffusion = false);
            return newRolesPresences;
        }

        /// <summary>
        /// Roles counterpart of GetObsoleteLotsPresences.
        /// </summary>
        public static async Task<IEnumerable<AssignationMetadata>> GetObsoloteRolesPresences(SiteMinuteInfos minuteInfos)
        {
            var existingPresences = minuteInfos.RolesMetadata;
            var allRolesPresences = await GetRolesPresences(minuteInfos.IdRoot).NoSync();
            return GetObsoleteItems(existingPresences, allRolesPresences);
        }

        /// <summary>
        /// Returns the entries of allItems that have no TargetSame match in existingItems, kept in
        /// allItems order; the cost grows with the product of the two sizes. Example: with existing
        /// [A] and all [A', B], where A.TargetSame(A') holds, the result is [B].
        /// </summary>
        private static IEnumerable<AssignationMetadata> GetMissingItems(IEnumerable<AssignationMetadata> existingItems, IEnumerable<AssignationMetadata> allItems)
        {
            var missingItems = new List<AssignationMetadata>();
            foreach (var assignation in allItems)
            {
                var itemExists = existingItems.Any(existing => existing.TargetSame(assignation));
                if (!itemExists)
                {
                    missingItems.Add(assignation);
                }
            }
            return missingItems;
        }

        /// <summary>
        /// Mirror of GetMissingItems that returns the stored entries with no TargetSame match in
        /// the live list. Example: with existing [A, C] and all [A', B], where A.TargetSame(A')
        /// holds, the result is [C].
        /// </summary>
        private static IEnumerable<AssignationMetadata> GetObsoleteItems(IEnumerable<AssignationMetadata> existingItems, IEnumerable<AssignationMetadata> allItems)
        {
            var obsoleteItems = new List<AssignationMetadata>();
            foreach (var existing in existingItems)
            {
                var itemExists = allItems.Any(assignation => existing.TargetSame(assignation));
                if (!itemExists)
                {
                    obsoleteItems.Add(existing);
                }
            }
            return obsoleteItems;
        }

        private static async Task<IEnumerable<AssignationMetadata>> GetNewRolesMetadataAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos, IEnumerable<AssignationModel> assignations)
        {
            // ToList is needed because GetNewMetadata is a lazy iterator that builds new objects
            // on every pass. Without it, ForEach would flag one set of objects and the caller
            // would then enumerate a fresh set with Diffusion unchanged.
            var newMetadata = GetNewMetadata(siteMinuteInfos.RolesMetadata, assignations).ToList();
            var section = await siteMinute.GetRolesNotesAsync().NoSync();
            if (section.IsVisible == false)
                newMetadata.ForEach(presence => presence.Diffusion = false);
            return newMetadata;
        }

        private static async Task<IEnumerable<AssignationMetadata>> GetNewLotsMetadataAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos, IEnumerable<AssignationModel> assignations)
        {
            var newMetadata = GetNewMetadata(siteMinuteInfos.LotsMetadata, assignations).ToList();
            var section = await siteMinute.GetLotsNotesAsync().NoSync();
            if (section.IsVisible == false)
                newMetadata.ForEach(presence => presence.Diffusion = false);
            return newMetadata;
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetAllRolesMetadataAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos, IEnumerable<AssignationModel> assignations)
        {
            // The two parts don't overlap. GetMetadata yields only stored entries that match an
            // assignation, and GetNewMetadata yields only assignations that have no stored match.
            return GetMetadata(siteMinuteInfos.RolesMetadata, assignations).Concat(await GetNewRolesMetadataAsync(siteMinute, siteMinuteInfos, assignations));
        }

        public static async Task<IEnumerable<AssignationMetadata>> GetAllLotsMetadataAsync(SiteMinute siteMinute, SiteMinuteInfos siteMinuteInfos, IEnumerable<AssignationModel> assignations)
        {
            return GetMetadata(siteMinuteInfos.LotsMetadata, assignations).Concat(await GetNewLotsMetadataAsync(siteMinute, siteMinuteInfos, assignations));
        }

        /// <summary>
        /// Lazy iterator in two passes. The first yields an entreprise entry with a null contact
        /// for each valid assignation whose task and entreprise have no stored entreprise entry.
        /// The second yields a contact entry for each valid contact assignation that has no stored
        /// entry with the same task, entreprise and contact. existingMetadatas is not extended
        /// while yielding, so two assignations sharing a task and an entreprise each yield an
        /// entreprise entry.
        /// </summary>
        public static IEnumerable<AssignationMetadata> GetNewMetadata(IEnumerable<AssignationMetadata> existingMetadatas, IEnumerable<AssignationModel> assignations)
        {
            foreach (var assignation in assignations.Where(a => a.IsValidAssignation()))
            {
                if (!existingMetadatas.Any(m => m.IsEntrepriseMetadata() && assignation.AreSimilarEntrepriseAssignations(m)))
                {
                    yield return new AssignationMetadata(assignation.Tache.Id, assignation.EntrepriseId, null);
                }
            }
            foreach (var assignation in assignations.Where(a => a.IsValidContactAssignation()))
            {
                if (!existingMetadatas.Any(m => m.IsContactMetadata() && assignation.AreSimilarContactAssignations(m)))
                {
                    yield return new AssignationMetadata(assignation.Tache.Id, assignation.EntrepriseId, assignation.ContactId);
                }
            }
        }

        /// <summary>
        /// Lazy filter over the stored entries: an entry is yielded only if a valid assignation
        /// matches it at its own level, entreprise or contact. Entries with no such assignation are
        /// dropped.
        /// </summary>
        public static IEnumerable<AssignationMetadata> GetMetadata(IEnumerable<AssignationMetadata> existingMetadatas, IEnumerable<AssignationModel> assignations)
        {
            foreach (var metadata in existingMetadatas)
            {
                if (metadata.IsEntrepriseMetadata() && assignations.Any(a => a.IsValidAssignation() && a.AreSimilarEntrepriseAssignations(metadata)))
                    yield return metadata;
                if (metadata.IsContactMetadata() && assignations.Any(a => a.IsValidContactAssignation() && a.AreSimilarContactAssignations(metadata)))
                    yield return metadata;
            }
        }

        public static bool IsContactMetadata(this AssignationMetadata metadata)
        {
            // True only when all three ids are set; a null metadata gives false.
            return (metadata != null) && (metadata.TacheId != null) && (metadata.EntrepriseId != null) && (metadata.ContactId != null);
        }
        public static bool IsValidContactAssignation(this AssignationModel assignation)
        {
            // Same as IsValidAssignation plus a ContactId. Only the id is required, not a loaded
            // contact.
            return (assignation != null) && (assignation.TacheId != null) && (assignation.Tache != null) && (assignation.EntrepriseId != null) && (assignation.Entreprise != null) && (assignation.ContactId != null);
        }
        public static bool IsValidAssignation(this AssignationModel assignation)
        {
            return (assignation != null) && (assignation.TacheId != null) && (assignation.Tache != null) && (assignation.EntrepriseId != null) && (assignation.Entreprise != null);
        }

        public static bool AreSimilarEntrepriseAssignations(this AssignationModel assignation, AssignationMetadata assignationMetadata)
        {
            // The static string.Equals compares ordinally and treats two nulls as equal.
            // GetNewMetadata and GetMetadata apply the IsValid checks before calling this.
            return (assignation != null)
                && (assignationMetadata != null)
                && string.Equals(assignation.TacheId, assignationMetadata.TacheId)
                && string.Equals(assignation.EntrepriseId, assignationMetadata.EntrepriseId);
        }
        public static bool AreSimilarContactAssignations(this AssignationModel assignation, AssignationMetadata assignationMetadata)
        {
            // Entreprise similarity plus an equal ContactId.
            return (assignation != null)
                && (assignationMetadata != null)
                && string.Equals(assignation.TacheId, assignationMetadata.TacheId)
                && string.Equals(assignation.EntrepriseId, assignationMetadata.EntrepriseId)
                && string.Equals(assignation.ContactId, assignationMetadata.ContactId);
        }


    }
}
