namespace BatMobile.Export.Filters
{
    /// <summary>
    /// Classe de base du filtre
    /// </summary>
    public abstract class FilterBase
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        protected FilterBase()
        {
            // Rien à faire mais visibilité nécessaire en protégé
        }
    }
}
