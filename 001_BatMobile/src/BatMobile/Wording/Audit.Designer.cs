namespace BatMobile.Wording {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Audit {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Audit() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BatMobile.Wording.Audit", typeof(Audit).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Audit.
        /// </summary>
        public static string audit {
            get {
                return ResourceManager.GetString("audit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionnez un élément à coller.
        /// </summary>
        public static string chooseElementToPaste {
            get {
                return ResourceManager.GetString("chooseElementToPaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir le type d&apos;élément à créer.
        /// </summary>
        public static string chooseElementTypeTitle {
            get {
                return ResourceManager.GetString("chooseElementTypeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionnez le type d&apos;élément à créer.
        /// </summary>
        public static string chooseElementTypeToCreate {
            get {
                return ResourceManager.GetString("chooseElementTypeToCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionner un modèle de formulaire.
        /// </summary>
        public static string chooseFormTemplateMessage {
            get {
                return ResourceManager.GetString("chooseFormTemplateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir un modèle de formulaire.
        /// </summary>
        public static string chooseFormTemplateTitle {
            get {
                return ResourceManager.GetString("chooseFormTemplateTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Copier un élément.
        /// </summary>
        public static string copiedElementsTitle {
            get {
                return ResourceManager.GetString("copiedElementsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créer.
        /// </summary>
        public static string create {
            get {
                return ResourceManager.GetString("create", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créer un compteur.
        /// </summary>
        public static string createMeterElement {
            get {
                return ResourceManager.GetString("createMeterElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créer une courbe.
        /// </summary>
        public static string createSimpleElement {
            get {
                return ResourceManager.GetString("createSimpleElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créer une surface.
        /// </summary>
        public static string createSurfaceElement {
            get {
                return ResourceManager.GetString("createSurfaceElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de création .
        /// </summary>
        public static string creationDate {
            get {
                return ResourceManager.GetString("creationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de créer un élément sur cet audit : son formulaire n&apos;est pas renseigné..
        /// </summary>
        public static string creationElementErrorNoFormMessage {
            get {
                return ResourceManager.GetString("creationElementErrorNoFormMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Edition d&apos;un composant.
        /// </summary>
        public static string editCompoTitle {
            get {
                return ResourceManager.GetString("editCompoTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Editer les Formulaires en ligne.
        /// </summary>
        public static string editFormsOnline {
            get {
                return ResourceManager.GetString("editFormsOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Si vous quittez cet écran, les modifications réalisées sur les Formulaires en ligne ainsi que sur les templates de formulaires seront perdues et ne pourront pas être reprises lors de l&apos;audit.
        ///
        ///Souhaitez-vous éditer à nouveau les Formulaires en ligne ? (Vous pourrez le faire plus tard depuis le Menu &gt; Formulaires en ligne).
        ///.
        /// </summary>
        public static string editFormsOnlineWarnContent {
            get {
                return ResourceManager.GetString("editFormsOnlineWarnContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention.
        /// </summary>
        public static string editFormsOnlineWarnTitle {
            get {
                return ResourceManager.GetString("editFormsOnlineWarnTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création d&apos;éléments.
        /// </summary>
        public static string elementCreationMessage {
            get {
                return ResourceManager.GetString("elementCreationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vide.
        /// </summary>
        public static string emptyTemplate {
            get {
                return ResourceManager.GetString("emptyTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chargement du formulaire en cours...
        /// </summary>
        public static string fetchFormContent {
            get {
                return ResourceManager.GetString("fetchFormContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors du chargement du formulaire.
        /// </summary>
        public static string fetchFormsError {
            get {
                return ResourceManager.GetString("fetchFormsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chargement du formulaire.
        /// </summary>
        public static string fetchFormTitle {
            get {
                return ResourceManager.GetString("fetchFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Titre du formulaire.
        /// </summary>
        public static string formTitle {
            get {
                return ResourceManager.GetString("formTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupe.
        /// </summary>
        public static string group {
            get {
                return ResourceManager.GetString("group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Initial.
        /// </summary>
        public static string initialTemplate {
            get {
                return ResourceManager.GetString("initialTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relevé.
        /// </summary>
        public static string measure {
            get {
                return ResourceManager.GetString("measure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à compteur.
        /// </summary>
        public static string meter {
            get {
                return ResourceManager.GetString("meter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création de compteur.
        /// </summary>
        public static string meterCreationMessage {
            get {
                return ResourceManager.GetString("meterCreationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création de relevé.
        /// </summary>
        public static string meterMeasuringMessage {
            get {
                return ResourceManager.GetString("meterMeasuringMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible end.
        /// </summary>
        public static string noReadAccessAudit {
            get {
                return ResourceManager.GetString("noReadAccessAudit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à N/A end.
        /// </summary>
        public static string notApplicable {
            get {
                return ResourceManager.GetString("notApplicable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pastille.
        /// </summary>
        public static string pastille {
            get {
                return ResourceManager.GetString("pastille", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La présence d&apos;un astérisque à la fin du nom de l&apos;élément suivi d&apos;un numéro correspond au numéro du plan de dispatching où l&apos;élément doit être disposé..
        /// </summary>
        public static string planLegendAsteriskText {
            get {
                return ResourceManager.GetString("planLegendAsteriskText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remarque : .
        /// </summary>
        public static string planLegendAsteriskTitle {
            get {
                return ResourceManager.GetString("planLegendAsteriskTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à - Eléments pour lesquels il doit être réalisé un relevé.
        /// </summary>
        public static string planLegendMetricMeasureText {
            get {
                return ResourceManager.GetString("planLegendMetricMeasureText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à - Eléments marqués &quot;Non Applicable&quot;.
        /// </summary>
        public static string planLegendNAMeasureText {
            get {
                return ResourceManager.GetString("planLegendNAMeasureText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à - Eléments pour lesquels il doit &quot;etre ajouté une courbe dans la surface&quot;.
        /// </summary>
        public static string planLegendSurfaceMeasureText {
            get {
                return ResourceManager.GetString("planLegendSurfaceMeasureText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des éléments :.
        /// </summary>
        public static string planLegentItemsTitleText {
            get {
                return ResourceManager.GetString("planLegentItemsTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réinitialiser.
        /// </summary>
        public static string resetFilters {
            get {
                return ResourceManager.GetString("resetFilters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Statut.
        /// </summary>
        public static string statusTitle {
            get {
                return ResourceManager.GetString("statusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sous-groupe.
        /// </summary>
        public static string subGroup {
            get {
                return ResourceManager.GetString("subGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à surface.
        /// </summary>
        public static string surface {
            get {
                return ResourceManager.GetString("surface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création de surface.
        /// </summary>
        public static string surfaceCreationMessage {
            get {
                return ResourceManager.GetString("surfaceCreationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création de courbe.
        /// </summary>
        public static string surfaceMeasuringMessage {
            get {
                return ResourceManager.GetString("surfaceMeasuringMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total.
        /// </summary>
        public static string total {
            get {
                return ResourceManager.GetString("total", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        public static string type {
            get {
                return ResourceManager.GetString("type", resourceCulture);
            }
        }
    }
}
