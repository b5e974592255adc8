/*
 * Extension methods on ReserveModelBase that answer whether the current profile may modify, edit,
 * validate, abort, pend, remove or correct a reserve. Each method passes the affectations source,
 * module and module context to PermissionsController. Only the edit check also looks at the
 * reserve itself, through its multi-level read-only state.
 */
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Structure.Models.Affectations;

namespace BatMobile.Site.Reserve
{
    public static class ReserveRightsExtensions
    {
        /// <summary>
        /// Gives the profile-level modify right alone, without the multi-level read-only check that
        /// CanEditReserveAsync adds.
        /// </summary>
        public static async Task<bool> CanProfilModifyReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanModifyReserveAsync(affectationsSource, module, context);
        }

        public static async Task<bool> CanEditReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            // Editing needs both the modify right and a reserve that is not read-only.
            var res = await PermissionsController.CanModifyReserveAsync(affectationsSource, module, context);
            // The read-only check is awaited only when the right was granted. For example, right
            // true and read-only true gives false, while right false gives false without querying
            // the reserve.
            if (res)
                res = !await reserve.IsMultiLevelReserveReadOnlyAsync();
            return res;
        }

        /// <summary>
        /// Validation, like abort, pend, remove and correct below, does not consult the multi-level
        /// read-only state.
        /// </summary>
        public static async Task<bool> CanValidateReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanValidateReserveAsync(affectationsSource, module, context);
        }

        public static async Task<bool> CanAbortReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanAbortReserveAsync(affectationsSource, module, context);
        }

        public static async Task<bool> CanPendReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanPendReserveAsync(affectationsSource, module, context);
        }

        public static async Task<bool> CanRemoveReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanRemoveReserveAsync(affectationsSource, module, context);
        }

        public static async Task<bool> CanCorrectReserveAsync(this ReserveModelBase reserve, IAffectationsSource affectationsSource, ApplicationModule module, ModuleContext context)
        {
            return await PermissionsController.CanCorrectReserveAsync(affectationsSource, module, context);
        }
    }
}
