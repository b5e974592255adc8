/*
 * Holds the last piece and sous-piece ids recorded for one grille id; NavigationBackup keeps one
 * such entry per grille and serializes the list.
 */
using System;

namespace BatMobile.Site.GrillesCotation.Navigation
{
    [Serializable]
    public class GrilleNavigationBackup
    {
        public string GrilleId { get; set; }

        public string LastPieceId { get; set; }

        public string LastSousPieceId { get; set; }

        public GrilleNavigationBackup(string idGrille)
        {
            GrilleId = idGrille;
        }
    }
}
