/*
 * Grants extra rights to stored application profiles that already hold certain write rights, then
 * saves only the profiles it changed. MigrateAllProfilsAsync loads every profile and runs
 * MigrateProfile on each one, which changes the profile in place. The profiles for which
 * MigrateProfile returns true are then bulk-saved.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public static class ProfilsMigrator
    {
        /// <summary>
        /// Returns true whenever the profile holds at least one of OPR_write, OBVOBEX_write or
        /// GDC_write, even if the extra rights were already there. Objects that are not
        /// ApplicationProfil are left as they are and give false.
        /// </summary>
        public static bool MigrateProfile(object profile)
        {
            var migrated = false;

            // The three write checks are independent. A profile with both OPR_write and GDC_write
            // gets six rights added.
            if (profile is ApplicationProfil originProfile)
            {
                //RA-19624 - Add rights delete, pending, abort when write
                if (originProfile.Rights.Contains(ApplicationRights.OPR_write))
                {
                    originProfile.Rights.Add(ApplicationRights.OPR_abort);
                    originProfile.Rights.Add(ApplicationRights.OPR_pending);
                    originProfile.Rights.Add(ApplicationRights.OPR_remove);

                    migrated = true;
                }
                if (originProfile.Rights.Contains(ApplicationRights.OBVOBEX_write))
                {
                    originProfile.Rights.Add(ApplicationRights.OBVOBEX_abort);
                    originProfile.Rights.Add(ApplicationRights.OBVOBEX_pending);
                    // OBVOBEX gets defect_remove rather than remove, unlike OPR and GDC.
                    originProfile.Rights.Add(ApplicationRights.OBVOBEX_defect_remove);

                    migrated = true;
                }
                if (originProfile.Rights.Contains(ApplicationRights.GDC_write))
                {
                    originProfile.Rights.Add(ApplicationRights.GDC_abort);
                    originProfile.Rights.Add(ApplicationRights.GDC_pending);
                    originProfile.Rights.Add(ApplicationRights.GDC_remove);

                    migrated = true;
                }
            }

            return migrated;
        }

        public static async Task MigrateAllProfilsAsync()
        {
            var profiles = await ReferentielAccessor.GetAllProfilsAsync();
            // MigrateProfile changes each profile while filtering, and ToList runs that filter
            // exactly once before saving.
            var toSaveProfiles = profiles.Where(profile => MigrateProfile(profile)).ToList();

            // When no profile was changed, nothing is saved.
            if (toSaveProfiles.Any())
            {
                await GenericSaver.SaveOrUpdateBulkForImport(toSaveProfiles);
            }
        }
    }
}
