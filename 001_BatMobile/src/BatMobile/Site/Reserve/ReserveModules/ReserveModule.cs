/*
 * Maps a reserve submodule of a site to an application module by comparing its Id with the ids of
 * the default OPR, OBVOBEX and GDC reserve modules. Any Id that matches none of these maps to OPR.
 */
using System;
using BatMobile.Database;
using BatMobile.Modules;
using BatMobile.Site.Infos;
using SolbeRia.Annotations;

namespace BatMobile.Site.Reserve.ReserveModules
{
    [Serializable]
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ReserveModule : SiteSubmoduleBase
    {
        public ReserveModule() { }

        public ReserveModule(string idRoot, string idReserveModules, string id) : base(idRoot, id)
        {
        }

        public override ApplicationModule GetModule()
        {
            // string.Equals with two strings is an ordinal, case-sensitive comparison. Each
            // ReserveModules property builds a new default module on every read, so only the Id is
            // matched.
            if (string.Equals(Id, ReserveModules.OprModule.Id))
            {
                return ApplicationModule.OPR;
            }
            else if (string.Equals(Id, ReserveModules.ObvobexModule.Id))
            {
                return ApplicationModule.OBVOBEX;
            }
            else if (string.Equals(Id, ReserveModules.GdcModule.Id))
            {
                return ApplicationModule.GDC;
            }
            else
            {
                //Default case
                return ApplicationModule.OPR;
            }
        }
    }
}
