/*
 * Holds the annotation screen's texts as fixed French string constants, one field per label; they
 * stay the same whatever culture Wordings.Culture holds.
 */
namespace SolbeRia.Annotations.Wording
{
    /// <summary>
    /// Texts of the annotation screen.
    /// </summary>
    public static class Annotations
    {
        public const string align = "Alignement";
        public const string bold = "Gras";
        /// <summary>
        /// A single letter rather than a word, unlike the other fields.
        /// </summary>
        public const string boldIcon = "B";
        public const string cancel = "Annuler";
        public const string crop = "Recadrer";
        public const string date = "Horodater";
        public const string delete = "Supprimer";
        public const string italic = "Italique";
        public const string recenter = "Recentrer";
        public const string rotate = "Pivoter";
        public const string rotateSelection = "Pivoter la sélection";
        public const string underlined = "Souligné";
        /// <summary>
        /// Starts with the same word that cancel holds alone.
        /// </summary>
        public const string undo = "Annuler la dernière action";
        public const string validate = "Valider";
    }
}
