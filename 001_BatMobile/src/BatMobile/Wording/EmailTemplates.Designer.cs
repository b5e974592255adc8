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
    public class EmailTemplates {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EmailTemplates() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BatMobile.Wording.EmailTemplates", typeof(EmailTemplates).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le rapport {0} est disponible pendant {1} jours à l&apos;adresse suivante : {2}.
        /// </summary>
        public static string emailReportLinkBody {
            get {
                return ResourceManager.GetString("emailReportLinkBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à numeroLogement.
        /// </summary>
        public static string emailTagApartmentNumber {
            get {
                return ResourceManager.GetString("emailTagApartmentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à adresseChantier.
        /// </summary>
        public static string emailTagChantierAddress {
            get {
                return ResourceManager.GetString("emailTagChantierAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à email.
        /// </summary>
        public static string emailTagContactEmail {
            get {
                return ResourceManager.GetString("emailTagContactEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à gestionnaires.
        /// </summary>
        public static string emailTagContactGestionnaires {
            get {
                return ResourceManager.GetString("emailTagContactGestionnaires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à identite.
        /// </summary>
        public static string emailTagContactId {
            get {
                return ResourceManager.GetString("emailTagContactId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à locataires.
        /// </summary>
        public static string emailTagContactLocataires {
            get {
                return ResourceManager.GetString("emailTagContactLocataires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à telephone.
        /// </summary>
        public static string emailTagContactPhone {
            get {
                return ResourceManager.GetString("emailTagContactPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à proprietaires.
        /// </summary>
        public static string emailTagContactProprietaires {
            get {
                return ResourceManager.GetString("emailTagContactProprietaires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à date.
        /// </summary>
        public static string emailTagDate {
            get {
                return ResourceManager.GetString("emailTagDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à dateEcheance.
        /// </summary>
        public static string emailTagDeadlineDate {
            get {
                return ResourceManager.GetString("emailTagDeadlineDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à etape.
        /// </summary>
        public static string emailTagEtape {
            get {
                return ResourceManager.GetString("emailTagEtape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à champ_.
        /// </summary>
        public static string emailTagFieldIdPrefix {
            get {
                return ResourceManager.GetString("emailTagFieldIdPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à chantier.
        /// </summary>
        public static string emailTagGroupChantier {
            get {
                return ResourceManager.GetString("emailTagGroupChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à reserve.
        /// </summary>
        public static string emailTagGroupReserve {
            get {
                return ResourceManager.GetString("emailTagGroupReserve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à reunion.
        /// </summary>
        public static string emailTagGroupReunion {
            get {
                return ResourceManager.GetString("emailTagGroupReunion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à intitule.
        /// </summary>
        public static string emailTagIntitule {
            get {
                return ResourceManager.GetString("emailTagIntitule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à estObvobex.
        /// </summary>
        public static string emailTagIsObvobex {
            get {
                return ResourceManager.GetString("emailTagIsObvobex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à localisation.
        /// </summary>
        public static string emailTagLocation {
            get {
                return ResourceManager.GetString("emailTagLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à observations.
        /// </summary>
        public static string emailTagObservations {
            get {
                return ResourceManager.GetString("emailTagObservations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à observationsST.
        /// </summary>
        public static string emailTagObservationsST {
            get {
                return ResourceManager.GetString("emailTagObservationsST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à operation.
        /// </summary>
        public static string emailTagOperation {
            get {
                return ResourceManager.GetString("emailTagOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à numeroRapport.
        /// </summary>
        public static string emailTagReportNumber {
            get {
                return ResourceManager.GetString("emailTagReportNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à reserves.
        /// </summary>
        public static string emailTagReserveList {
            get {
                return ResourceManager.GetString("emailTagReserveList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à numeroReserve.
        /// </summary>
        public static string emailTagReserveNumber {
            get {
                return ResourceManager.GetString("emailTagReserveNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à nomReunion.
        /// </summary>
        public static string emailTagReunionName {
            get {
                return ResourceManager.GetString("emailTagReunionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à cheminZonePlan.
        /// </summary>
        public static string emailTagZonePlanPath {
            get {
                return ResourceManager.GetString("emailTagZonePlanPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bonjour,
        ///
        ///Les réserves suivantes du chantier {{operation}} ({{adresseChantier}}) ne sont pas encore levées :
        ///{{#reserves}}
        ///- Réserve n°{{numeroReserve}}{{#cheminZonePlan}} ({{cheminZonePlan}}){{/cheminZonePlan}}{{#observationsST}} : {{observationsST}}{{/observationsST}}
        ///{{/reserves}}
        ///
        ///Merci de nous informer de leur levée.
        ///
        ///Cordialement.
        /// </summary>
        public static string relanceEmailDefaultTemplateBody {
            get {
                return ResourceManager.GetString("relanceEmailDefaultTemplateBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relance des réserves - {{operation}}.
        /// </summary>
        public static string relanceEmailDefaultTemplateSubject {
            get {
                return ResourceManager.GetString("relanceEmailDefaultTemplateSubject", resourceCulture);
            }
        }
    }
}
