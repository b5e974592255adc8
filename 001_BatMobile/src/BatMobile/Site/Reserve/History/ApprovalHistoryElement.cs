using System;
using System.Collections.Generic;

using BatMobile.Site.Assignation;

namespace BatMobile.Site.Reserve.History
{
    /// <summary>
    /// Détail d'un élément de l'historique d'approbation
    /// </summary>
    [Serializable]
    public class ApprovalHistoryElement : HistoryElement
    {
        #region Getter / Setter

        /// <summary>
        /// État de cet élément
        /// </summary>
        public ApprovalHistoryState State { get; set; }

        /// <summary>
        /// Approbateur concernés
        /// </summary>
        public List<TacheEntreprise> Approvers { get; set; }
        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        /// <param name="state">État de cet élément</param>
        /// <param name="username">Auteur</param>
        /// <param name="date">Date de création</param>
        public ApprovalHistoryElement(ApprovalHistoryState state, string username, DateTime date) : base(username, date)
        {
            // The state is stored as given; nothing here checks it.
            State = state;
            // Starts empty rather than null, so callers can add approvers without a null check;
            // the setter can still replace it with null.
            Approvers = new List<TacheEntreprise>();
        }

        /// <summary>
        /// Clone l'objet
        /// </summary>
        /// <returns>objet cloné</returns>
        public ApprovalHistoryElement Clone()
        {
            // The list is copied, so adding or removing approvers on the clone leaves the original
            // untouched, but the TacheEntreprise items themselves are shared by both objects.
            return new ApprovalHistoryElement(State, User, Date)
            {
                Approvers = new List<TacheEntreprise>(Approvers)
            };
        }
        #endregion
    }
}
