/*
 * Synchronizes the referentiel "grilles" collection, which feeds two local document types, using
 * the shared sequence-based fetch and save.
 */
using BatMobile.CouchDB.Document;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.SDK.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class GrillesService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string GRILLES = "grilles";
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, GRILLES);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Piece and GrilleCotation ids are both checked against the one server id list, so
                // a local document of either type is deleted if its id is not in that list.
                return new List<Type> { typeof(Piece), typeof(GrilleCotation) };
            }
        }
    }
}
