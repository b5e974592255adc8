/*
 * Maps application modules to license modules and lists the license modules this application
 * handles. GED and Decoupage both map to GED, and a module without a case throws. The available
 * list is what OrganizationLicensesExtensions uses to filter an organization's licenses.
 */
using System;
using System.Collections.Generic;
using BatMobile.Licenses.Dto;
using BatMobile.Modules;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Licenses
{
    public static class LicenseModuleExtensions
    {
        public static LicenseModule GetCorrespondingLicenseModule(this ApplicationModule module)
        {
            switch (module)
            {
                case ApplicationModule.CR: return LicenseModule.CR;
                case ApplicationModule.BER: return LicenseModule.BER;
                case ApplicationModule.Montage: return LicenseModule.Montage;
                case ApplicationModule.OPR: return LicenseModule.OPR;
                case ApplicationModule.OBVOBEX: return LicenseModule.OBVOBEX;
                case ApplicationModule.GDC: return LicenseModule.GDC;
                // Decoupage has no license module of its own and shares the GED license.
                case ApplicationModule.GED:
                case ApplicationModule.Decoupage: return LicenseModule.GED;
                case ApplicationModule.BIM: return LicenseModule.BIM;
                case ApplicationModule.Audit: return LicenseModule.Audit;
                // A module with no case here throws at run time, including when it is reached
                // through GetApplicationModuleLicensesAsync.
                default: throw new Exception("Module inconnu");
            }
        }

        /// <summary>
        /// Retourne la liste des modules accessibles
        /// </summary>
        public static IEnumerable<LicenseModule> GetApplicationAvailableModules()
        {
            // A new list is built on each call. ST is included although no application module maps
            // to it in the switch above.
            return new List<LicenseModule>
            {
                LicenseModule.ST, LicenseModule.OPR, LicenseModule.OBVOBEX, LicenseModule.GDC, LicenseModule.GED, LicenseModule.CR
            };
        }
    }
}
