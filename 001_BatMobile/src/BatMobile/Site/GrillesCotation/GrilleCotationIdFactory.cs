/*
 * Builds an id for a cotation grid of the given type by joining the first half of the property's
 * GUID string with the second half of the grid's.
 */
using System;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.GrillesCotation
{
    public static class GrilleCotationIdFactory
    {
        public static string CreateId(Type t, string bienId, string grilleId)
        {
            string bien = IdFactory.GetGuidFromId(bienId);
            string grille = IdFactory.GetGuidFromId(grilleId);
            // With 32-character strings, this takes characters 0–15 of bien and 16–31 of grille;
            // with an odd length, grille's last character is dropped.
            return IdFactory.CreateId(t, bien.Substring(0, bien.Length / 2) + grille.Substring(grille.Length / 2, grille.Length / 2));
        }
    }
}
