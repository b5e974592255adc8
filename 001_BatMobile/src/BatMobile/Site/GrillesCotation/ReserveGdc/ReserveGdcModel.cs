/*
 * Persisted GDC reserve. It adds the parent bien id and a link to a piece and control point to the
 * base reserve, stored in a SQLite table and as JSON. It also supplies visitor dispatch, cloning,
 * copying, equality and the web service path for this reserve type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Site.Assignation;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.Forms.Core.Forms;
using SQLite;

namespace BatMobile.Site.GrillesCotation.ReserveGdc
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
    public class ReserveGdcModel : ReserveModelBase
    {
        [JsonProperty, Column("IdBien")]
        public string IdBien { get; set; }

        [JsonProperty]
        public string PointControleId { get; set; } = null;
        
        [JsonProperty]
        public string PieceChantierId { get; set ; } = null;

        [Ignore]
        public override string ReserveModuleId { get => Reserve.ReserveModules.ReserveModules.GdcModule.Id; set => base.ReserveModuleId = value; }
        
        public ReserveGdcModel() : base() { }
        public ReserveGdcModel(string idRoot, string idBien, string id, int number, string reserveModuleId, IEnumerable<TacheEntreprise> issuerAssignations, ReserveModelBase from = null)
            : base(idRoot, id, number, reserveModuleId, issuerAssignations, from)
        {
            IdBien = idBien;
        }

        public override string GetParentId()
        {
            return IdBien;
        }

        /// <summary>
        /// Only PointControleId decides whether a link exists, and an empty string counts as no
        /// link. PieceChantierId is not checked.
        /// </summary>
        public bool HasPointControle()
        {
            return !string.IsNullOrEmpty(PointControleId);
        }

        /// <summary>
        /// Both ids are set together, and DetatchFromPointControle clears both together, so the
        /// pair stays consistent.
        /// </summary>
        public void AssociateWithPointControle(string pointControleId, string pieceChantierId)
        {
            PointControleId = pointControleId;
            PieceChantierId = pieceChantierId;
        }

        public void DetatchFromPointControle()
        {
            PointControleId = null;
            PieceChantierId = null;
        }

        public override T Accept<T>(IReserveResolver<T> resolver)
        {
            // Visitor dispatch: it calls the resolver's overload for ReserveGdcModel.
            return resolver.Resolve(this);
        }

        public override async Task<T> AcceptAsync<T>(IReserveResolverAsync<T> resolver)
        {
            return await resolver.ResolveAsync(this).NoSync();
        }

        public override object Clone()
        {
            // The clone keeps the same Id and starts with an empty assignment list. Clone(this)
            // then fills in the base and GDC fields, and Suffixe is copied separately.
            var clone = new ReserveGdcModel(IdRoot, IdBien, Id, Number, ReserveModuleId, new List<TacheEntreprise>()) { Suffixe = Suffixe };
            clone.Clone(this);
            return clone;
        }

        public override void Clone(ReserveModelBase src)
        {
            base.Clone(src);
            // A source of another reserve type copies only the base fields. IdBien and the link
            // keep their current values.
            if (src is ReserveGdcModel gdcsrc)
            {
                IdBien = gdcsrc.IdBien;
                PieceChantierId = gdcsrc.PieceChantierId;
                PointControleId = gdcsrc.PointControleId;
            }
        }

        public override async Task InitFromPrevious(ReserveModelBase previousReserve)
        {
            await base.InitFromPrevious(previousReserve).NoSync();
            if (previousReserve is ReserveGdcModel previousGdcReserve)
            {
                // A reserve created from a previous GDC reserve inherits its piece and control
                // point link.
                PointControleId = previousGdcReserve.PointControleId;
                PieceChantierId = previousGdcReserve.PieceChantierId;
            }
        }
        
        public override ReserveModelBase Copy()
        {
            // Unlike Clone, this gets a new id from IdFactory, so the result is a separate reserve
            // rather than the same one.
            var copy = new ReserveGdcModel(IdRoot, IdBien, Skeleton.Save.IdFactory.CreateId(typeof(ReserveGdcModel)), Number, ReserveModuleId, new List<TacheEntreprise>()) { Suffixe = Suffixe };
            copy.Copy(this);
            return copy;
        }

        public override bool CheckEquality(ReserveModelBase rmb)
        {
            if (rmb is ReserveGdcModel gdcModel)
            {
                // Two GDC reserves are equal only when the base fields, IdBien and both link ids
                // all match. Any other reserve type is compared on the base fields only.
                return base.CheckEquality(gdcModel)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(IdBien, gdcModel.IdBien)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(PieceChantierId, gdcModel.PieceChantierId)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(PointControleId, gdcModel.PointControleId);
            }

            return base.CheckEquality(rmb);            
        }
        
        public override bool CheckEquality(ReserveModelBase rmb, IFormTemplate reserveFormTemplate)
        {
            if (rmb is ReserveGdcModel gdcModel)
            {
                return base.CheckEquality(gdcModel, reserveFormTemplate)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(IdBien, gdcModel.IdBien)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(PieceChantierId, gdcModel.PieceChantierId)
                       && SolbeRia.XForms.SDK.Utils.Tools.CheckStringsEquality(PointControleId, gdcModel.PointControleId);
            }

            return base.CheckEquality(rmb, reserveFormTemplate);     
        }

        /// <summary>
        /// Relative path used for this reserve type in web service calls.
        /// </summary>
        public override string GetWebServiceRelativeURI() => "/nonconformites/gdc/";
    }
}
