/*
 * Decides whether the current user may perform an action in an application module. Each Can*
 * method names a module and a kind of action. GetRightsFromModule turns that pair into an array of
 * ApplicationRights, and CheckRightAsync passes the array, the local site structure, the
 * affectation source and Session.CurrentUser to an affectations check. If a ModuleContext is
 * supplied, the check runs on its AffectationsCache; otherwise it runs on the static
 * StructuredAffectationsExtensions method. Several Can* methods answer for subcontractors straight
 * from IsSubcontractor() with no rights check, and CanSendGedSignatureAsync looks only at
 * administrator or manager status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Structure.Models;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.SkeletonImpl.Users
{
    public static class PermissionsController
    {
        /// <summary>
        /// Kinds of action read by GetRightsFromModule. Each module handles only some of them and
        /// sends the rest to its access right; for example, Pend on CR yields CR_access. Access is
        /// matched by name only under Audit.
        /// </summary>
        public enum ApplicationRightsType
        {
            Write,
            Access,
            EditReserve,
            Validation,
            Correction,
            Abort,
            Pend,
            Remove,
            MinuteEditionMode,
            AuditComposition
        }

        /// <summary>
        /// Returns the rights a check must consider for a module and an action. Every path returns
        /// a new array with one entry, except OBVOBEX with EditReserve, which returns two.
        /// </summary>
        private static ApplicationRights[] GetRightsFromModule(ApplicationModule module, ApplicationRightsType rightsType)
        {
            var applicationRights = new List<ApplicationRights>();

            switch (module)
            {
                case ApplicationModule.CR:
                    // CR reads Write, Validation and MinuteEditionMode; EditReserve, Correction
                    // and every other kind reach the default and check CR_access.
                    switch (rightsType)
                    {
                        case ApplicationRightsType.Write:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.CR_write
                            };

                        case ApplicationRightsType.Validation:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.CR_validation
                            };

                        case ApplicationRightsType.MinuteEditionMode:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.CR_editMode
                            };

                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.CR_access
                            };
                    }

                // BER, Decoupage, Montage and BIM don't read rightsType and return their access
                // right every time, so Write on BIM checks the same BIM_access as Access does.
                case ApplicationModule.BER:
                    return new ApplicationRights[]
                    {
                        ApplicationRights.Bilan_access
                    };

                case ApplicationModule.Decoupage:
                    return new ApplicationRights[]
                    {
                        ApplicationRights.Decoupage_access
                    };

                case ApplicationModule.Montage:
                    return new ApplicationRights[]
                    {
                        ApplicationRights.Montage_access
                    };

                case ApplicationModule.BIM:
                    return new ApplicationRights[]
                    {
                        ApplicationRights.BIM_access
                    };

                case ApplicationModule.GED:
                    // GED has two levels. Write, EditReserve, Validation and Correction need
                    // GED_write, while Abort, Pend, Remove and the other kinds check only
                    // GED_access.
                    switch (rightsType)
                    {
                        case ApplicationRightsType.Write:
                        case ApplicationRightsType.EditReserve:
                        case ApplicationRightsType.Validation:
                        case ApplicationRightsType.Correction:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GED_write
                            };

                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GED_access
                            };
                    }

                case ApplicationModule.OPR:
                    // OPR gives each workflow kind its own right. Write and EditReserve share
                    // OPR_write, and Access, MinuteEditionMode and AuditComposition reach
                    // OPR_access.
                    switch (rightsType)
                    {
                        case ApplicationRightsType.Write:
                        case ApplicationRightsType.EditReserve:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_write
                            };

                        case ApplicationRightsType.Validation:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_validation
                            };

                        case ApplicationRightsType.Correction:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_correction
                            };

                        case ApplicationRightsType.Abort:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_abort
                            };

                        case ApplicationRightsType.Pend:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_pending
                            };

                        case ApplicationRightsType.Remove:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_remove
                            };

                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OPR_access
                            };
                    }

                case ApplicationModule.OBVOBEX:
                    switch (rightsType)
                    {
                        // EditReserve hands both OBVOBEX_write and OBVOBEX_defect_write to the check,
                        // while plain Write hands only OBVOBEX_write.
                        case ApplicationRightsType.EditReserve:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_write,
                                ApplicationRights.OBVOBEX_defect_write,
                            };

                        case ApplicationRightsType.Write:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_write
                            };

                        case ApplicationRightsType.Validation:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_validation
                            };

                        case ApplicationRightsType.Correction:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_correction
                            };

                        case ApplicationRightsType.Abort:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_abort
                            };

                        case ApplicationRightsType.Pend:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_pending
                            };

                        // Remove maps to the defect-specific right, since OBVOBEX has no general
                        // remove right here.
                        case ApplicationRightsType.Remove:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_defect_remove
                            };

                        // Access, MinuteEditionMode and AuditComposition have no case above and
                        // check OBVOBEX_access.
                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.OBVOBEX_access
                            };
                    }

                case ApplicationModule.GDC:
                    // GDC uses the same mapping as OPR, with GDC rights in place of OPR ones.
                    switch (rightsType)
                    {
                        case ApplicationRightsType.Write:
                        case ApplicationRightsType.EditReserve:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_write
                            };

                        case ApplicationRightsType.Validation:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_validation
                            };

                        case ApplicationRightsType.Correction:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_correction
                            };

                        case ApplicationRightsType.Abort:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_abort
                            };

                        case ApplicationRightsType.Pend:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_pending
                            };

                        case ApplicationRightsType.Remove:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_remove
                            };

                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.GDC_access
                            };
                    }

                case ApplicationModule.Audit:
                    // Audit reads Write and AuditComposition; Access and every other kind check
                    // Audit_access.
                    switch (rightsType)
                    {
                        case ApplicationRightsType.Write:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.Audit_write
                            };

                        case ApplicationRightsType.AuditComposition:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.Audit_composition
                            };

                        case ApplicationRightsType.Access:
                        default:
                            return new ApplicationRights[]
                            {
                                ApplicationRights.Audit_access
                            };
                    }
            }

            // Reached only for a module outside the ten handled above, since every case there
            // returns; such a module is checked against OPR_access.
            return new ApplicationRights[]
            {
                ApplicationRights.OPR_access
            };
        }

        /* BEGIN - Propriétés statiques / Tests de droits */

        public static async Task<bool> CanModifyReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Exception for compatibility with V3
            if (Session.CurrentUser.IsSubcontractor())
            {
                // Subcontractors may modify reserves with no rights check, yet
                // CanCreateReserveAsync refuses them, even though both test EditReserve for
                // everyone else.
                return true;
            }
            // For OBVOBEX, EditReserve sends OBVOBEX_write together with OBVOBEX_defect_write; for
            // OPR and GDC it sends that module's write right.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.EditReserve, moduleContext);
        }

        public static async Task<bool> CanValidateReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Validation maps to each module's validation right where one exists. On GED it needs
            // GED_write, and on BER, Decoupage, Montage and BIM only the access right.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Validation, moduleContext);
        }

        public static async Task<bool> CanAbortReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // On CR, GED, Audit, BER, Decoupage, Montage and BIM, Abort checks only the module's
            // access right.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Abort, moduleContext);
        }

        public static async Task<bool> CanPendReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Pend maps to OPR_pending, OBVOBEX_pending or GDC_pending; other modules check their
            // access right.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Pend, moduleContext);
        }

        public static async Task<bool> CanRemoveReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Remove maps to OPR_remove or GDC_remove for those modules, while GED, CR and the
            // single-right modules check only their access right.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Remove, moduleContext);
        }

        public static async Task<bool> CanCorrectReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // CR has no Correction case, so this checks CR_access there, while GED asks for
            // GED_write.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Correction, moduleContext);
        }

        public static async Task<bool> CanAccessReservesAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Exception for compatibility with V3
            if (Session.CurrentUser.IsSubcontractor())
            {
                // Subcontractors see reserves with no rights check.
                return true;
            }
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Access, moduleContext);
        }

        public static async Task<bool> CanAccessModuleAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext = null)
        {
            // Exception for compatibility with V3
            if (Session.CurrentUser.IsSubcontractor())
            {
                return true;
            }

            // moduleContext may be left out here, and then CheckRightAsync uses the static
            // affectations check instead of a cache.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Access, moduleContext);
        }

        public async static Task<bool> CanEditModuleAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext = null)
        {
            // No subcontractor shortcut here, so a subcontractor's answer comes from the rights
            // check like any other user's.
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.Write, moduleContext);
        }

        public static async Task<bool> CanCreateReserveAsync(IAffectationsSource affectationSource, ApplicationModule module, ModuleContext moduleContext)
        {
            // Exception for compatibility with V3
            if (Session.CurrentUser.IsSubcontractor())
            {
                // Subcontractors can never create reserves, whatever their rights.
                return false;
            }
            return await CheckRightAsync(affectationSource, module, ApplicationRightsType.EditReserve, moduleContext);
        }

        public static async Task<bool> CanAccessMinuteEditionMode(IAffectationsSource affectationSource)
        {
            // Exception for compatibility with V3
            if (Session.CurrentUser.IsSubcontractor())
            {
                return false;
            }
            // No ModuleContext is passed, so this check always goes through the static extension,
            // never a cache. CR with MinuteEditionMode maps to CR_editMode.
            return await CheckRightAsync(affectationSource, ApplicationModule.CR, ApplicationRightsType.MinuteEditionMode, null);
        }

        public static async Task<bool> CanAccessObvobexContactsAsync(IAffectationsSource affectationSource, ModuleContext moduleContext)
        {
            // Skips GetRightsFromModule and passes rights directly, because OBVOBEX contacts and
            // payments have no ApplicationRightsType of their own.
            return await CheckRightAsync(affectationSource, new ApplicationRights[] { ApplicationRights.OBVOBEX_contacts_access }, moduleContext);
        }

        public static async Task<bool> CanEditObvobexContactsAsync(IAffectationsSource affectationSource, ModuleContext moduleContext)
        {
            // Both the access right and the write right go to the check. How several rights
            // combine is decided inside the affectations check.
            return await CheckRightAsync(affectationSource, new ApplicationRights[] { ApplicationRights.OBVOBEX_contacts_access, ApplicationRights.OBVOBEX_contacts_write }, moduleContext);
        }

        public static async Task<bool> CanAccessObvobexPaymentAsync(IAffectationsSource affectationSource, ModuleContext moduleContext)
        {
            return await CheckRightAsync(affectationSource, new ApplicationRights[] { ApplicationRights.OBVOBEX_payment_access }, moduleContext);
        }

        public static async Task<bool> CanEditObvobexPaymentAsync(IAffectationsSource affectationSource, ModuleContext moduleContext)
        {
            // Same pattern as the contacts methods, using the payment rights.
            return await CheckRightAsync(affectationSource, new ApplicationRights[] { ApplicationRights.OBVOBEX_payment_access, ApplicationRights.OBVOBEX_payment_write }, moduleContext);
        }

        public static async Task<bool> CanCreateAuditAsync(IAffectationsSource affectationSource)
        {
            // Passes no context, so the static check is used; Write on Audit maps to Audit_write.
            return await CheckRightAsync(affectationSource, ApplicationModule.Audit, ApplicationRightsType.Write);
        }

        public static async Task<bool> CanAccessAuditCompositionAsync(IAffectationsSource affectationSource)
        {
            // AuditComposition is read only by the Audit module and maps to Audit_composition.
            return await CheckRightAsync(affectationSource, ApplicationModule.Audit, ApplicationRightsType.AuditComposition);
        }

        public static async Task<bool> CanSendGedSignatureAsync(IAffectationsSource affectationSource)
        {
            // Doesn't use affectationSource and runs no rights check. Only the current user's
            // administrator or manager status counts, and nothing is awaited.
            return Session.CurrentUser.IsAdministrator() || Session.CurrentUser.IsManager();
        }

        /* END - Propriétés statiques / Tests de droits */

        public static async Task<bool> CheckRightAsync(IAffectationsSource affectationSource, ApplicationModule module, ApplicationRightsType rightType, ModuleContext moduleContext = null)
        {
            // Expands the module and action into rights, then passes them to the array overload
            // with moduleContext unchanged (null by default).
            return await CheckRightAsync(affectationSource, GetRightsFromModule(module, rightType), moduleContext);
        }

        /// <summary>
        /// Last step of every check in this class. Both branches pass
        /// SitesStructureManager.LocalInstance and Session.CurrentUser, so each answer depends on
        /// the current session's user and the local site structure.
        /// </summary>
        public static async Task<bool> CheckRightAsync(IAffectationsSource affectationSource, ApplicationRights[] applicationRights, ModuleContext moduleContext = null)
        {
            // A supplied context sends the check through its AffectationsCache; with null, the
            // static extension is called instead.
            if(moduleContext != null)
                return await moduleContext.AffectationsCache.CheckRightAsync(SitesStructureManager.LocalInstance, affectationSource, Session.CurrentUser, applicationRights);
            return await Structure.Models.Affectations.StructuredAffectationsExtensions.CheckRightAsync(SitesStructureManager.LocalInstance, affectationSource, Session.CurrentUser, applicationRights);
        }
    }
}
