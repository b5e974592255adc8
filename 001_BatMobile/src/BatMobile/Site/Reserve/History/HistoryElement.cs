using System;

namespace BatMobile.Site.Reserve.History
{
    /// <summary>
    /// Détail d'un élément d'historique
    /// </summary>
    [Serializable]
    public class HistoryElement
    {
        #region Getter / Setter

        /// <summary>
        /// Auteur
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Date de création
        /// </summary>
        public DateTime Date { get; set; }
        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        /// <param name="username">Auteur</param>
        /// <param name="date">Date de création</param>
        public HistoryElement(string username, DateTime date)
        {
            // Username is kept as given, including null or empty; no check or trimming happens
            // here.
            User = username;
            // The date is stored unchanged, whatever its DateTimeKind, so comparisons between
            // elements rely on callers using one convention.
            Date = date;
        }
        #endregion
    }
}
