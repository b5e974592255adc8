using System;

namespace BatMobile.Export.Filters
{
    /// <summary>
    /// Filtre sur les dates. Renvoi les items inclus dans l'intervalle de date
    /// </summary>
    [Serializable()]
    public class DateFilterDto : FilterBase
    {
        /// <summary>
        /// Gets or sets la date début du filtre
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets la date de fin du filtre
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="startDate">Date de début du filtre</param>
        /// <param name="endDate">Date de fin du filtre</param>
        public DateFilterDto(DateTime startDate, DateTime endDate)
        {
            // Both dates are stored unchanged, with their time part and kind; the constructor
            // neither compares nor swaps them, so callers pass StartDate no later than EndDate.
            StartDate = startDate;
            EndDate = endDate;
        }
    }
}
