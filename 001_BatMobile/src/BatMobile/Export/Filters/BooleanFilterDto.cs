using System;

namespace BatMobile.Export.Filters
{
    /// <summary>
    /// Filtre sur la valeur d'une propriété booléenne
    /// </summary>
    [Serializable()]
    public class BooleanFilterDto : FilterBase
    {
        /// <summary>
        /// Gets or sets la valeur du filtre
        /// </summary>
        public bool Value { get; set; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="value">Valeur du filtre</param>
        public BooleanFilterDto(bool value)
        {
            // The value is stored as given; this class holds only the wanted yes/no value, not how
            // it is matched.
            Value = value;
        }
    }
}
