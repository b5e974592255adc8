namespace BatMobile.Wording {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ReleaseNotes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ReleaseNotes() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BatMobile.Wording.ReleaseNotes", typeof(ReleaseNotes).Assembly);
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
        ///   Recherche une chaîne localisée semblable à En surfant sur les pages du site, nous avons besoin d’accéder au stockage de votre iPhone/iPad pour y enregistrer les fichiers que vous auriez téléchargés. Nous ne pouvons pas récupérer d’informations personnelles sans votre consentement, mais vous pouvez changer cela à tout moment dans les paramètres de IOS / Android en retirant votre autorisation d’accès..
        /// </summary>
        public static string exit {
            get {
                return ResourceManager.GetString("exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notes de mise à jour.
        /// </summary>
        public static string mainTitle {
            get {
                return ResourceManager.GetString("mainTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau dans cette version.
        /// </summary>
        public static string newNote {
            get {
                return ResourceManager.GetString("newNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retrouvez toutes les informations utiles concernant le site ici.
        /// </summary>
        public static string news {
            get {
                return ResourceManager.GetString("news", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Corrections.
        /// </summary>
        public static string patch {
            get {
                return ResourceManager.GetString("patch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.0.0.
        /// </summary>
        public static string v100 {
            get {
                return ResourceManager.GetString("v100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction connexion feuillettes en HTTP.
        ///Correction plantage nouvelle demande a partir du plan.
        ///•	Compression des images plus poussée pour réduire les ralentissements.
        ///•	Correction des erreurs d&apos;accès aux caches de plan.
        ///•	Correction des messages d&apos;erreurs.
        ///•	Lancement des appels si annonce déclenchée par moteur de recherche.
        ///•	Changement de la méthode d&apos;exclusion de listing.
        ///•	Agrandissement du texte d&apos;une annonce.
        ///•	Correction de plantage android dans l&apos;écran d&apos;affichage d&apos;une liste de diffusion.
        ///•	Correction de plantage android en bas d&apos;écran , lorsque le clavier cache les boutons de fonctions..
        /// </summary>
        public static string v100r1 {
            get {
                return ResourceManager.GetString("v100r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Mise en place en mode auto, sélection automatique du moteur de recherche par défaut.
        ///•	Ajout d’une gestion de clé d’identification (login&apos;&apos;pass) pour sites proposant un chiffrage https ou avec un contrôle d’accès..
        ///•	Correction du dernier bug d’affichage vertical pour les tablettes en mode « portrait ».
        ///•	Correction connexion feuillettes en HTTP.
        ///Correction plantage nouvelle demande a partir du plan.
        ///•	Compression des images plus poussée pour réduire les ralentissements.
        ///•	Correction des erreurs d&apos;accès aux caches de plan.
        ///•	Correction des messages d&apos;erreurs.
        ///•	Lancement des appels si annonce déclenchée par moteur de recherche.
        /// </summary>
        public static string v100r2 {
            get {
                return ResourceManager.GetString("v100r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à      •	Ajout d’une gestion de clé d’identification (login&apos;&apos;pass) pour sites proposant un chiffrage https ou avec un contrôle d’accès.
        ///•	Mise en place en mode auto, sélection automatique du moteur de recherche par défaut.
        ///•	Correction des dernières erreurs d’encodage des données pour l&apos;affichage du plan sur iphone.
        ///•	Correction du dernier bug d’affichage vertical pour les tablettes en mode « portrait ».
        ///Correction plantage nouvelle demande a partir du plan.
        ///•	Compression des images plus poussée pour réduire les ralentissements.
        ///•	Correction des erreurs d&apos;accès aux caches de plan.
        ///•	Correction des messages d&apos;erreurs.
        ///•	Lancement des appels si annonce déclenchée par moteur de recherche.
        ///•	Changement de la méthode d&apos;exclusio [le reste de la chaîne a été tronqué]&quot;; .
        /// </summary>
        public static string v100r3 {
            get {
                return ResourceManager.GetString("v100r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Agrandissement du texte d&apos;une annonce.
        ///•	Correction du dernier bug d’affichage vertical pour les tablettes en mode « portrait ».
        ///•	Correction connexion feuillettes en HTTP.
        ///Correction plantage nouvelle demande a partir du plan.
        ///•	Compression des images plus poussée pour réduire les ralentissements.
        ///•	Correction des erreurs d&apos;accès aux caches de plan.
        ///•	Correction des messages d&apos;erreurs.
        ///•	Lancement des appels si annonce déclenchée par moteur de recherche.
        ///•	Changement de la méthode d&apos;exclusion de listing.
        ///•	Mise en place en mode auto, sélection automatique du moteur de recherche par défaut.
        ///•	Ajout d’une gestion de clé d’identification (login&apos;&apos;pass) pour sites  [le reste de la chaîne a été tronqué]&quot;; .
        /// </summary>
        public static string v100r4 {
            get {
                return ResourceManager.GetString("v100r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Agrandissement de l&apos;affichage du moteur de recherche.
        ///•	Corrections diverses..
        /// </summary>
        public static string v100r5 {
            get {
                return ResourceManager.GetString("v100r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.0.1.
        /// </summary>
        public static string v101 {
            get {
                return ResourceManager.GetString("v101", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’accès aux cache ( Hors connexion ).
        ///•	Compression des images jusqu’à 600x600 max.
        /// </summary>
        public static string v101r1 {
            get {
                return ResourceManager.GetString("v101r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;accès aux cache ( Hors connexion ).
        ///•	Compression des images jusqu&apos;a 600x600 max.
        ///•	Correction du plantage a la création de compte..
        /// </summary>
        public static string v101r2 {
            get {
                return ResourceManager.GetString("v101r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Corrections génériques..
        /// </summary>
        public static string v101r3 {
            get {
                return ResourceManager.GetString("v101r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.0.2.
        /// </summary>
        public static string v102 {
            get {
                return ResourceManager.GetString("v102", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue..
        /// </summary>
        public static string v102r1 {
            get {
                return ResourceManager.GetString("v102r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans..
        /// </summary>
        public static string v102r2 {
            get {
                return ResourceManager.GetString("v102r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l&apos;angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d&apos;annonce directement a partir d&apos;un plan.
        ///•	Corrige l&apos;affichage des critères masqués..
        /// </summary>
        public static string v102r3 {
            get {
                return ResourceManager.GetString("v102r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l&apos;angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d&apos;annonce directement a partir d&apos;un plan.
        ///•	Corrige l&apos;affichage des critères masqués.
        ///•	Correction de plantages
        ///.
        /// </summary>
        public static string v102r4 {
            get {
                return ResourceManager.GetString("v102r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d’annonce directement a partir d’un plan.
        ///•	Corrige l’affichage des critères masqués.
        ///•	Opitimisation de l’affichage des plans..
        /// </summary>
        public static string v102r5 {
            get {
                return ResourceManager.GetString("v102r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d’annonce directement a partir d’un plan.
        ///•	Corrige l’affichage des critères masqués.
        ///•	Opitimisation de l’affichage des plans.
        ///•	Correction plantage IOS 7.
        /// </summary>
        public static string v102r6 {
            get {
                return ResourceManager.GetString("v102r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d’annonce directement a partir d’un plan.
        ///•	Corrige l’affichage des critères masqués.
        ///•	Optimisation de l’affichage des plans.
        ///•	Correction plantage IOS 7.
        ///•	Correction bug de navigation dans le moteur de recherche.
        /// </summary>
        public static string v102r7 {
            get {
                return ResourceManager.GetString("v102r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Nouveau moteur de recherche.
        ///•	Nouvelle flèche sur les plans indiquant la position du bien par rapport a l’angle de vue.
        ///•	Corrections connexions lentes.
        ///•	Corrections Moteur de plans.
        ///•	Corrige le changement d’annonce directement a partir d’un plan.
        ///•	Corrige l’affichage des critères masqués.
        ///•	Optimisation de l’affichage des plans.
        ///•	Correction plantage IOS 7.
        ///•	Correction bug de navigation dans le moteur de recherche.
        ///•	Amélioration de la rapidité de chargement...
        /// </summary>
        public static string v102r8 {
            get {
                return ResourceManager.GetString("v102r8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.0.3.
        /// </summary>
        public static string v103 {
            get {
                return ResourceManager.GetString("v103", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du plantage a l’initialisation d’une intention d’achat ( pb de cast ).
        ///•	Correction de la liste d’attente apres la fermeture du navigateur.
        ///•	Correction de l’envoi de log..
        /// </summary>
        public static string v103r1 {
            get {
                return ResourceManager.GetString("v103r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du plantage a l&apos;initialisation d&apos;une intention d&apos;achat ( pb de cast ).
        ///•	Correction de la liste d&apos;attente apres la fermeture du navigateur.
        ///•	Correction de l&apos;envoi de log..
        /// </summary>
        public static string v103r2 {
            get {
                return ResourceManager.GetString("v103r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du plantage a l&apos;initialisation d&apos;une intention d&apos;achat ( pb de cast ).
        ///•	Correction de la liste d&apos;attente apres la fermeture du navigateur.
        ///•	Correction de l&apos;envoi de log.
        ///•	Correction diverses de la fonction liste d&apos;attente..
        /// </summary>
        public static string v103r3 {
            get {
                return ResourceManager.GetString("v103r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du plantage a l&apos;initialisation d&apos;une intention d&apos;achat ( pb de cast ).
        ///•	Correction de la liste d&apos;attente apres la fermeture du navigateur.
        ///•	Correction de l&apos;envoi de log.
        ///•	Correction diverses de la fonction liste d&apos;attente.
        ///•	Correction du tri dans liste d’annonces.
        ///•	Affichage d’un message en cas d’activation de seuil ( premier message ).
        ///•	Correction des filtres d’avant ( score , distance , fraicheur ) pour liste d’annonce..
        /// </summary>
        public static string v103r4 {
            get {
                return ResourceManager.GetString("v103r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du plantage a l&apos;initialisation d&apos;une intention d&apos;achat ( pb de cast ).
        ///•	Correction de la liste d&apos;attente apres la fermeture du navigateur.
        ///•	Correction de l&apos;envoi de log.
        ///•	Correction diverses de la fonction liste d&apos;attente.
        ///•	Correction du tri dans liste d&apos;annonces.
        ///•	Affichage d&apos;un message en cas d&apos;activation de seuil ( premier message ).
        ///•	Correction des filtres d&apos;avant ( score , distance , fraicheur ) pour liste d&apos;annonce.
        ///•	Correction alignement des boutons d&apos;action dans annonce.
        ///•	Correction plantage connexion internet.
        /// </summary>
        public static string v103r5 {
            get {
                return ResourceManager.GetString("v103r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.1.0.
        /// </summary>
        public static string v110 {
            get {
                return ResourceManager.GetString("v110", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse.
        /// </summary>
        public static string v110r1 {
            get {
                return ResourceManager.GetString("v110r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l&apos;installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d&apos;alerte à la réponse..
        /// </summary>
        public static string v110r2 {
            get {
                return ResourceManager.GetString("v110r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.1.10.
        /// </summary>
        public static string v1110 {
            get {
                return ResourceManager.GetString("v1110", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des articles sur une annonce aperçu.
        ///•	Correction de la suppression d&apos;un champ de recherche.
        ///•	Appels silencieux ajouté dans préférences..
        /// </summary>
        public static string v1110r1 {
            get {
                return ResourceManager.GetString("v1110r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des articles sur une annonce aperçu.
        ///•	Correction de la suppression d&apos;un champ de recherche.
        ///•	Appels silencieux ajouté dans préférences.
        ///•	Correction de la détection des annonces disponibles pour les visites en soirée..
        /// </summary>
        public static string v1110r2 {
            get {
                return ResourceManager.GetString("v1110r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des articles sur une annonce aperçu.
        ///•	Correction de la suppression d&apos;un champ de recherche.
        ///•	Appels silencieux ajouté dans préférences.
        ///•	Correction de la détection des annonces disponibles pour les visites en soirée.
        ///•	correction d&apos;un bug lié a la commerciale et à la recommandation..
        /// </summary>
        public static string v1110r3 {
            get {
                return ResourceManager.GetString("v1110r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des articles sur une annonce aperçu.
        ///•	Correction de la suppression d&apos;un champ de recherche.
        ///•	Appels silencieux ajouté dans préférences.
        ///•	Correction de la détection des annonces disponibles pour les visites en soirée.
        ///•	correction d&apos;un bug lié a la commerciale et à la recommandation.
        ///•	Correction de l&apos;alignement de la bulle « i » dans la liste des annonces.
        ///•	Correction beugle envoi au « Notaire » et « Garantie des vices caches »
        ///•	Correction bug de navigation sur le site avec les favoris.
        ///•	Correction bug de navigation sur le site : Onglets qui ne fonctionnent plus..
        /// </summary>
        public static string v1110r4 {
            get {
                return ResourceManager.GetString("v1110r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des articles sur une annonce aperçu.
        ///•	Correction de la suppression d&apos;un champ de recherche.
        ///•	Appels silencieux ajouté dans préférences.
        ///•	Correction de la détection des annonces disponibles pour les visites en soirée.
        ///•	correction d&apos;un bug lié a la commerciale et à la recommandation.
        ///•	Correction de l&apos;alignement de la bulle « i » dans la liste des annonces.
        ///•	Correction beugle envoi au « Notaire » et « Garantie des vices caches »
        ///•	Correction bug de navigation sur le site avec les favoris.
        ///•	Correction bug de navigation sur le site : Onglets qui ne fonctionnent plus.
        ///•	Correction bug des plans affichés en page vierge.
        ///.
        /// </summary>
        public static string v1110r5 {
            get {
                return ResourceManager.GetString("v1110r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.2.0.
        /// </summary>
        public static string v120 {
            get {
                return ResourceManager.GetString("v120", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug avec les demandes envoyées en double.
        ///•	Correction bug envoi champ requis en GET.
        ///•	Correction bug des coordonnées avec certains moteurs de recherche.
        ///•	Ajout de l&apos;envoi des positions GPS par défaut pour les moteur de recherche sans positions.
        ///•	Correction des plantages au premier démarrage PORTAIL/EASY sur certains IOS 13.4.1.
        ///•	Correction repositionnement sur localisation IOS 13.4.
        ///•	Correction du clignotement au démarrage avec les bannières visibles etc..
        /// </summary>
        public static string v120r1 {
            get {
                return ResourceManager.GetString("v120r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug avec les demandes envoyées en double.
        ///•	Correction bug envoi champ requis en GET.
        ///•	Correction bug des coordonnées avec certains moteurs de recherche.
        ///•	Ajout de l’envoi des positions GPS par défaut pour les moteur de recherche sans positions.
        ///•	Correction des plantages au premier démarrage PORTAIL/EASY sur certains IOS 13.4.1.
        ///•	Correction repositionnement sur localisation IOS 13.4.
        ///•	Correction du clignotement au démarrage avec les bannières visibles etc.
        ///•	Correction bug de navigation avec les URL Alnono.
        ///•	Correction bug de partage..
        /// </summary>
        public static string v120r2 {
            get {
                return ResourceManager.GetString("v120r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug avec les demandes envoyées en double.
        ///•	Correction bug envoi champ requis en GET.
        ///•	Correction bug des coordonnées avec certains moteurs de recherche.
        ///•	Ajout de l&apos;envoi des positions GPS par défaut pour les moteur de recherche sans positions.
        ///•	Correction des plantages au premier démarrage PORTAIL/EASY sur certains IOS 13.4.1.
        ///•	Correction repositionnement sur localisation IOS 13.4.
        ///•	Correction du clignotement au démarrage avec les bannières visibles etc.
        ///•	Correction bug de navigation avec les URL Alnono.
        ///•	Correction bug de partage.
        ///•	Correction des contacts bannières..
        /// </summary>
        public static string v120r3 {
            get {
                return ResourceManager.GetString("v120r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug avec les demandes envoyées en double.
        ///•	Correction bug envoi champ requis en GET.
        ///•	Correction bug des coordonnées avec certains moteurs de recherche.
        ///•	Ajout de l&apos;envoi des positions GPS par défaut pour les moteur de recherche sans positions.
        ///•	Correction des plantages au premier démarrage PORTAIL/EASY sur certains IOS 13.4.1.
        ///•	Correction repositionnement sur localisation IOS 13.4.
        ///•	Correction du clignotement au démarrage avec les bannières visibles etc.
        ///•	Correction bug de navigation avec les URL Alnono.
        ///•	Correction bug de partage.
        ///•	Correction des contacts bannières.
        ///•	Ouverture des liens sur la page pour url &quot;bat-mobile://&quot;.
        /// </summary>
        public static string v120r4 {
            get {
                return ResourceManager.GetString("v120r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.2.10.
        /// </summary>
        public static string v1210 {
            get {
                return ResourceManager.GetString("v1210", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug gestion tri.
        ///•	Correction bug repositionnement sur un plan déjà chargé.
        ///•	ajustement de la zone de recentrage des plans..
        /// </summary>
        public static string v1210r1 {
            get {
                return ResourceManager.GetString("v1210r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug gestion tri.
        ///•	Correction bug repositionnement sur un plan déjà chargé.
        ///•	ajustement de la zone de recentrage des plans.
        ///•	Correction des liens dans la bannière.
        ///•	Correction plantage temporaire au chargement d&apos;un moteur de recherche avec localisation..
        /// </summary>
        public static string v1210r2 {
            get {
                return ResourceManager.GetString("v1210r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction bug gestion tri.
        ///•	Correction bug repositionnement sur un plan déjà chargé.
        ///•	ajustement de la zone de recentrage des plans.
        ///•	Correction des liens dans la bannière.
        ///•	Correction plantage temporaire au chargement d&apos;un moteur de recherche avec localisation.
        ///•	Correction bug de position avec certains sites..
        /// </summary>
        public static string v1210r3 {
            get {
                return ResourceManager.GetString("v1210r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.2.20.
        /// </summary>
        public static string v1220 {
            get {
                return ResourceManager.GetString("v1220", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///.
        /// </summary>
        public static string v1220r1 {
            get {
                return ResourceManager.GetString("v1220r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction des pseudos listes de diffusion pour lancer une recherche à partir des favoris..
        /// </summary>
        public static string v1220r2 {
            get {
                return ResourceManager.GetString("v1220r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction des pseudos listes de diffusion pour lancer une recherche à partir des favoris.
        ///•	Correction du chargement des parcours de visites..
        /// </summary>
        public static string v1220r3 {
            get {
                return ResourceManager.GetString("v1220r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction des pseudos listes de diffusion pour lancer une recherche a partir des ordres.
        ///•	Correction du chargement des parcours de visites.
        ///•	Correction de l&apos;affichage des porteurs.
        ///•	Ajout d&apos;un rappel du message d&apos;accueil. Il est affiché au minimum une fois par jour..
        /// </summary>
        public static string v1220r4 {
            get {
                return ResourceManager.GetString("v1220r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.2.30.
        /// </summary>
        public static string v1230 {
            get {
                return ResourceManager.GetString("v1230", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d&apos;un bug (dtNaissance) pour certaines commerciales lors du lancement d&apos;un nouveau moteur de recherche.
        ///•	Correction de l&apos;envoi d&apos;emails avec Outlook sur certains iPads..
        /// </summary>
        public static string v1230r1 {
            get {
                return ResourceManager.GetString("v1230r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d&apos;un bug (dtNaissance) pour certaines commerciales lors du lancement d&apos;un nouveau moteur de recherche.
        ///•	Correction de l&apos;envoi d&apos;emails avec Outlook sur certains iPads.
        ///•	Correction du « shake » de la fenetre d&apos;alerte lors du clignotement du statut..
        /// </summary>
        public static string v1230r2 {
            get {
                return ResourceManager.GetString("v1230r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d&apos;un bug (dtNaissance) pour certaines commerciales lors du lancement d&apos;un nouveau moteur de recherche.
        ///•	Correction de l&apos;envoi d&apos;emails avec Outlook sur certains iPads.
        ///•	Correction du « shake » de la fenetre d&apos;alerte lors du clignotement du statut.
        ///•	Désactivation du zoom sur les pdf dans une annonce.
        ///.
        /// </summary>
        public static string v1230r3 {
            get {
                return ResourceManager.GetString("v1230r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d&apos;un bug (dtNaissance) pour certaines commerciales lors du lancement d&apos;un nouveau moteur de recherche.
        ///•	Correction de l&apos;envoi d&apos;emails avec Outlook sur certains iPads.
        ///•	Correction du « shake » de la fenetre d&apos;alerte lors du clignotement du statut.
        ///•	Désactivation du zoom sur les pdf dans une annonce.
        ///•	Correction d&apos;un bug sur les fiches perso, les nationalités sont envoyées en numérique au lieu de lettres.
        ///.
        /// </summary>
        public static string v1230r4 {
            get {
                return ResourceManager.GetString("v1230r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.3.00.
        /// </summary>
        public static string v1300 {
            get {
                return ResourceManager.GetString("v1300", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des parcours de visites du jour sur les 12h..
        /// </summary>
        public static string v1300r1 {
            get {
                return ResourceManager.GetString("v1300r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des parcours de visites du jour sur les 12h.
        ///•	Correction de la durée des banners..
        /// </summary>
        public static string v1300r2 {
            get {
                return ResourceManager.GetString("v1300r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des parcours de visites du jour sur les 12h.
        ///•	Correction de la durée des banners.
        ///•	Correction des images banners lors de l&apos;arrivée des pushs..
        /// </summary>
        public static string v1300r3 {
            get {
                return ResourceManager.GetString("v1300r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des parcours de visites du jour sur les 12h.
        ///•	Correction de la durée des banners.
        ///•	Correction des images banners lors de l&apos;arrivée des pushs.
        ///•	Correction de l&apos;envoi des gps manquants.
        ///•	Correction d&apos;anomalies diverses..
        /// </summary>
        public static string v1300r4 {
            get {
                return ResourceManager.GetString("v1300r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des parcours de visites du jour sur les 12h.
        ///•	Correction de la durée des banners.
        ///•	Correction des images banners lors de l&apos;arrivée des pushs.
        ///•	Correction de l&apos;envoi des gps manquants.
        ///•	Correction d&apos;anomalies diverses.
        ///•	Jours des rendez-vous.
        ///.
        /// </summary>
        public static string v1300r5 {
            get {
                return ResourceManager.GetString("v1300r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Ajout d&apos;une icône dans le texte du parcours pour bien distinguer les rdv visite et les rdv des annonces mises en avant.
        ///.
        /// </summary>
        public static string v1300r6 {
            get {
                return ResourceManager.GetString("v1300r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.3.10.
        /// </summary>
        public static string v1310 {
            get {
                return ResourceManager.GetString("v1310", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réapparition des URL Alnono.
        ///.
        /// </summary>
        public static string v1310r1 {
            get {
                return ResourceManager.GetString("v1310r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réapparition des URL Alnono.
        ///•	Correction des URL forcées en https.
        ///.
        /// </summary>
        public static string v1310r2 {
            get {
                return ResourceManager.GetString("v1310r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réapparition des URL Alnono.
        ///•	Correction des URL forcées en https.
        ///•	Correction affichage certains favoris.
        ///•	Correction cache des listes de diffusion.
        ///.
        /// </summary>
        public static string v1310r3 {
            get {
                return ResourceManager.GetString("v1310r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.3.20.
        /// </summary>
        public static string v1320 {
            get {
                return ResourceManager.GetString("v1320", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des Coordonnées en France métropolitaine sur les navigateurs Alnono pour IOS..
        /// </summary>
        public static string v1320r1 {
            get {
                return ResourceManager.GetString("v1320r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des Coordonnées en France métropolitaine sur les navigateurs Alnono pour IOS.
        ///•	Correction Lien conversation dans les bannières mimelia.
        ///•	Filets vert pour favoris .
        ///•	correction des favoris « sans photo » et ajout d&apos;une bulle iGoenst pour répondre au éventuel ventesdemand des navigateurs Mimelia..
        /// </summary>
        public static string v1320r2 {
            get {
                return ResourceManager.GetString("v1320r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des Coordonnées en France métropolitaine sur les navigateurs Alnono pour IOS.
        ///•	Correction Lien conversation dans les bannières mimelia.
        ///•	Filets vert pour favoris .
        ///•	correction des favoris « sans photo » et ajout d&apos;une bulle iGoenst pour répondre au éventuel ventesdemand des navigateurs Mimelia.
        ///•	Correction pour IOS 14.3 blocage download.
        ///.
        /// </summary>
        public static string v1320r3 {
            get {
                return ResourceManager.GetString("v1320r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.3.30.
        /// </summary>
        public static string v1330 {
            get {
                return ResourceManager.GetString("v1330", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Optimisation du rafraîchissement des rendez-vous dans la barre des taches..
        /// </summary>
        public static string v1330r1 {
            get {
                return ResourceManager.GetString("v1330r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Optimisation du rafraîchissement des rendez-vous dans la barre des taches.
        ///•	Ouverture des pages incluses dans le site sur navigateur externe.
        ///Correction de réinitialisation du filtre favoris/parcours partiel..
        /// </summary>
        public static string v1330r2 {
            get {
                return ResourceManager.GetString("v1330r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.4.00.
        /// </summary>
        public static string v1400 {
            get {
                return ResourceManager.GetString("v1400", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d&apos;un bug lors de l&apos;enregistrement du mot de passe et du login..
        /// </summary>
        public static string v1400r1 {
            get {
                return ResourceManager.GetString("v1400r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.4.10.
        /// </summary>
        public static string v1410 {
            get {
                return ResourceManager.GetString("v1410", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des titulaires en liste.
        ///•	Correction bug reconnexion automatique après reconnexion.
        ///•	Correction syntaxique sélection nationalité sur info perso et titulaires..
        /// </summary>
        public static string v1410r1 {
            get {
                return ResourceManager.GetString("v1410r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des titulaires en liste.
        ///•	Correction bug reconnexion automatique après reconnexion.
        ///•	Correction syntaxique sélection nationalité sur info perso et titulaires.
        ///•	Correction anomalies diverses autocomplétion villes et autres champs de formulaires.
        ///.
        /// </summary>
        public static string v1410r2 {
            get {
                return ResourceManager.GetString("v1410r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des titulaires en liste.
        ///•	Correction bug reconnexion automatique après reconnexion.
        ///•	Correction syntaxique sélection nationalité sur info perso et titulaires.
        ///•	Correction anomalies diverses autocomplétion villes et autres champs de formulaires.
        ///•	Correction Lien WhatsApp avec certains navigateurs..
        /// </summary>
        public static string v1410r3 {
            get {
                return ResourceManager.GetString("v1410r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 1.4.20.
        /// </summary>
        public static string v1420 {
            get {
                return ResourceManager.GetString("v1420", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Ajout de l&apos;envoi d&apos;un log si anomalie sur l&apos;ouverture d&apos;un lien (particulier).
        ///.
        /// </summary>
        public static string v1420r1 {
            get {
                return ResourceManager.GetString("v1420r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Ajout de l&apos;envoi d&apos;un log si anomalie sur l&apos;ouverture d&apos;un lien (particulier).
        ///•	Correction du login pour les particuliers..
        /// </summary>
        public static string v1420r2 {
            get {
                return ResourceManager.GetString("v1420r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 2.1.
        /// </summary>
        public static string v21 {
            get {
                return ResourceManager.GetString("v21", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse.
        /// </summary>
        public static string v21p1 {
            get {
                return ResourceManager.GetString("v21p1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l&apos;installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d&apos;alerte à la réponse..
        /// </summary>
        public static string v21p2 {
            get {
                return ResourceManager.GetString("v21p2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse..
        /// </summary>
        public static string v21r1 {
            get {
                return ResourceManager.GetString("v21r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse.
        ///•	Gestion des mails en préférences..
        /// </summary>
        public static string v21r2 {
            get {
                return ResourceManager.GetString("v21r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse.
        ///•	Gestion des mails en préférences.
        ///•	Correction des opérations (appels en mails vers des commerciales).
        /// </summary>
        public static string v21r3 {
            get {
                return ResourceManager.GetString("v21r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des préférences à l’installation ( thème de couleur et autres ).
        ///•	Ajout du tri par déclenchement d’alerte à la réponse.
        ///•	Gestion des mails en préférences.
        ///•	Correction des opérations (appels en mails vers des commerciales).
        ///•	Optimisation du rafraîchissement des secteurs..
        /// </summary>
        public static string v21r4 {
            get {
                return ResourceManager.GetString("v21r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Optimisation des photos chargement,Correction fermeture de compte,Correction de la réinitialisation du compteur d&apos;enfants,Correction validation info perso toutes nationalités,Correction de l&apos;affichage dans les listes,Version Android 4..
        /// </summary>
        public static string v21r7 {
            get {
                return ResourceManager.GetString("v21r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 3.0.
        /// </summary>
        public static string v30 {
            get {
                return ResourceManager.GetString("v30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez vos informations personnelles pour nous aider à trouver la demande la plus adaptée à votre recherche..
        /// </summary>
        public static string v30r1 {
            get {
                return ResourceManager.GetString("v30r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version Android 2.10.0.
        /// </summary>
        public static string v30r10 {
            get {
                return ResourceManager.GetString("v30r10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des informations personnelles pour les prêts (particuliers),Correction diverses de la création de compte particulier,Correction listing des commerciales,Correction de l&apos;historique,Version 3..
        /// </summary>
        public static string v30r2 {
            get {
                return ResourceManager.GetString("v30r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des informations personnelles pour les prêts (particuliers),Correction diverses de la création de compte particulier,Correction listing des commerciales,Correction de l&apos;historique,Version 3.0,Correction de l&apos;envoi des photos dans les demandes..
        /// </summary>
        public static string v30r21 {
            get {
                return ResourceManager.GetString("v30r21", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des informations personnelles pour les prêts (particuliers),Correction diverses de la création de compte particulier,Correction listing des commerciales,Correction de l&apos;historique,Version 3.0,Correction de l&apos;envoi des photos dans les demandes,Correction de la position par défaut..
        /// </summary>
        public static string v30r3 {
            get {
                return ResourceManager.GetString("v30r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des informations personnelles pour les prêts (particuliers),Correction diverses de la création de compte particulier,Correction listing des commerciales,Correction de l&apos;historique,Version 3.0,Correction de l&apos;envoi des photos dans les demandes,Correction de la position par défaut,Stabilité de l&apos;application renforcée..
        /// </summary>
        public static string v30r4 {
            get {
                return ResourceManager.GetString("v30r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des informations personnelles pour les prêts (particuliers),Correction diverses de la création de compte particulier,Correction listing des commerciales,Correction de l&apos;historique,Version 3.0,Correction de l&apos;envoi des photos dans les demandes,Correction de la position par défaut,Optimisation de l&apos;affichage des demandes et des opportunités,Correction diverses de l&apos;historique,Correction du listing des commerciales..
        /// </summary>
        public static string v30r5 {
            get {
                return ResourceManager.GetString("v30r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;actualisation des demandes lors de l&apos;arrivée de push.
        ///.
        /// </summary>
        public static string v30r6 {
            get {
                return ResourceManager.GetString("v30r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;actualisation des demandes lors de l&apos;arrivée de push.
        ///•	Correction de la prise en compte du paramètre « Mode Privé » sur la liste des demandes..
        /// </summary>
        public static string v30r7 {
            get {
                return ResourceManager.GetString("v30r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajout de la photo (optionnelle) dans les demandes,Correction de l&apos;actualisation des demandes lors de l&apos;arrivée de push,Correction de la prise en compte du paramètre mode privé sur la liste des demandes..
        /// </summary>
        public static string v30r8 {
            get {
                return ResourceManager.GetString("v30r8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajout de la photo (optionnelle) dans les demandes,Correction de la liste de diffusion quand la sélection d&apos;une annonce n&apos;est pas possible, la liste se ferme maintenant..
        /// </summary>
        public static string v30r9 {
            get {
                return ResourceManager.GetString("v30r9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 4.0.
        /// </summary>
        public static string v40 {
            get {
                return ResourceManager.GetString("v40", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction pour que l&apos;application fonctionne avec les connexions GSM..
        /// </summary>
        public static string v40r1 {
            get {
                return ResourceManager.GetString("v40r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction syntaxique au démarrage.
        ///.
        /// </summary>
        public static string v40r2 {
            get {
                return ResourceManager.GetString("v40r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction pour que l&apos;application fonctionne avec les connexions GSM.
        ///•	Correction syntaxique au démarrage.
        ///.
        /// </summary>
        public static string v40r3 {
            get {
                return ResourceManager.GetString("v40r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction pour que l&apos;application fonctionne avec les connexions GSM.
        ///•	Correction syntaxique au démarrage.
        ///•	Correction pour que l&apos;application fonctionne avec Android 4.4.2 et Moteurs de recherche multiples..
        /// </summary>
        public static string v40r4 {
            get {
                return ResourceManager.GetString("v40r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction pour que l&apos;application fonctionne avec les connexions GSM.
        ///•	Correction syntaxique au démarrage.
        ///•	Correction pour que l&apos;application fonctionne avec Android 4.4.2 et Moteurs de recherche multiples.
        ///.
        /// </summary>
        public static string v40r5 {
            get {
                return ResourceManager.GetString("v40r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction pour que l&apos;application fonctionne avec les connexions GSM.
        ///•	Correction syntaxique au démarrage.
        ///•	Correction pour que l&apos;application fonctionne avec Android 4.4.2 et Moteurs de recherche multiples.
        ///•	Ajout colonne &quot;Demandes&quot; dans Mes listes de diffusion..
        /// </summary>
        public static string v40r6 {
            get {
                return ResourceManager.GetString("v40r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 5.0.
        /// </summary>
        public static string v50 {
            get {
                return ResourceManager.GetString("v50", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’envoi du model et de la version..
        /// </summary>
        public static string v50r1 {
            get {
                return ResourceManager.GetString("v50r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’envoi du model et de la version.
        ///•	Correction d&apos;un plantage au niveau de l&apos;historique.
        ///.
        /// </summary>
        public static string v50r2 {
            get {
                return ResourceManager.GetString("v50r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’envoi du model et de la version.
        ///•	Correction d&apos;un plantage au niveau de l&apos;historique.
        ///•	Affichage de la liste des annonces au même niveau que le filtre..
        /// </summary>
        public static string v50r3 {
            get {
                return ResourceManager.GetString("v50r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage des historiques de tickets..
        /// </summary>
        public static string v50r4 {
            get {
                return ResourceManager.GetString("v50r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’affichage des historiques de tickets.
        ///•	Correction de l&apos;envoi du login pour les sites sécurisés..
        /// </summary>
        public static string v50r5 {
            get {
                return ResourceManager.GetString("v50r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’affichage des historiques de tickets.
        ///•	Correction de l&apos;envoi du login pour les sites sécurisés.
        ///•	Amélioration de la stabilité avec Android 9..
        /// </summary>
        public static string v50r6 {
            get {
                return ResourceManager.GetString("v50r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Amélioration de la stabilité liée au login..
        /// </summary>
        public static string v50r7 {
            get {
                return ResourceManager.GetString("v50r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 5.1.
        /// </summary>
        public static string v51 {
            get {
                return ResourceManager.GetString("v51", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris..
        /// </summary>
        public static string v51r1 {
            get {
                return ResourceManager.GetString("v51r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction sur l&apos;affichage du filtre..
        /// </summary>
        public static string v51r2 {
            get {
                return ResourceManager.GetString("v51r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction sur l&apos;affichage du filtre.
        ///•	Affichage des demandes non lues en gras..
        /// </summary>
        public static string v51r3 {
            get {
                return ResourceManager.GetString("v51r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction sur l&apos;affichage du filtre.
        ///•	Affichage des demandes non lues en gras.
        ///•	Correction de l&apos;affichage des attributs d&apos;une offre..
        /// </summary>
        public static string v51r4 {
            get {
                return ResourceManager.GetString("v51r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la réinitialisation du filtre des favoris.
        ///•	Correction sur l&apos;affichage du filtre.
        ///•	Affichage des demandes non lues en gras.
        ///•	Correction de l&apos;affichage des attributs d&apos;une offre.
        ///•	Correction de l’affichage dans le filtre.
        ///•	Ouverture de l’explorer pour les liens pdf sur la page d’accueil..
        /// </summary>
        public static string v51r5 {
            get {
                return ResourceManager.GetString("v51r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 6.0.
        /// </summary>
        public static string v60 {
            get {
                return ResourceManager.GetString("v60", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés..
        /// </summary>
        public static string v60r1 {
            get {
                return ResourceManager.GetString("v60r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///.
        /// </summary>
        public static string v60r2 {
            get {
                return ResourceManager.GetString("v60r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///.
        /// </summary>
        public static string v60r3 {
            get {
                return ResourceManager.GetString("v60r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées..
        /// </summary>
        public static string v60r4 {
            get {
                return ResourceManager.GetString("v60r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées.
        ///•	Correction du listing des commerciales sur la liste de diffusion.
        ///.
        /// </summary>
        public static string v60r5 {
            get {
                return ResourceManager.GetString("v60r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées.
        ///•	Correction du listing des commerciales sur la liste de diffusion.
        ///•	Correction sur la date des rendez-vous..
        /// </summary>
        public static string v60r6 {
            get {
                return ResourceManager.GetString("v60r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées.
        ///•	Correction du listing des commerciales sur la liste de diffusion.
        ///•	Correction sur la date des rendez-vous.
        ///•	Correction des duplicatas de liste de diffusion..
        /// </summary>
        public static string v60r7 {
            get {
                return ResourceManager.GetString("v60r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées.
        ///•	Correction du listing des commerciales sur la liste de diffusion.
        ///•	Correction sur la date des rendez-vous.
        ///•	Correction des duplicatas de liste de diffusion.
        ///•	Correction d&apos;un bug rendez-vous sans date manquante..
        /// </summary>
        public static string v60r8 {
            get {
                return ResourceManager.GetString("v60r8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des coordonnées pour les moteurs de recherche non signés.
        ///•	Correction des dossiers ECL.
        ///•	Correction du guide de saisie avec la touche « Shift ».
        ///•	Affichage des nouvelles listes de diffusion partagées.
        ///•	Correction du listing des commerciales sur la liste de diffusion.
        ///•	Correction sur la date des rendez-vous.
        ///•	Correction des duplicatas de liste de diffusion.
        ///•	Correction d&apos;un bug rendez-vous sans date manquante.
        ///•	Correction du filtre dans la barre de notifications..
        /// </summary>
        public static string v60r8anchor {
            get {
                return ResourceManager.GetString("v60r8anchor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 7.0.
        /// </summary>
        public static string v70 {
            get {
                return ResourceManager.GetString("v70", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Passage en version 7 de Xamarin..
        /// </summary>
        public static string v70r1 {
            get {
                return ResourceManager.GetString("v70r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Passage en version 7 de Xamarin.
        ///•	Correction sur le rendu des images du plan ECL..
        /// </summary>
        public static string v70r2 {
            get {
                return ResourceManager.GetString("v70r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Passage en version 7 de Xamarin.
        ///•	Correction sur le rendu des images du plan ECL.
        ///•	Dénominations des colonnes historiques et leurs valeurs mises à jours..
        /// </summary>
        public static string v70r3 {
            get {
                return ResourceManager.GetString("v70r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Passage en version 7 de Xamarin.
        ///•	Correction sur le rendu des images du plan ECL.
        ///•	Dénominations des colonnes historiques et leurs valeurs mises à jours.
        ///•	Correction erreur de texte type envoi de sms office..
        /// </summary>
        public static string v70r4 {
            get {
                return ResourceManager.GetString("v70r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du message d&apos;erreur lors du chargement du plan..
        /// </summary>
        public static string v70r5 {
            get {
                return ResourceManager.GetString("v70r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’affichage du plan pour les équipes ECL.
        ///•	Correction numéro de téléphone clients ObdaNor..
        /// </summary>
        public static string v70r6 {
            get {
                return ResourceManager.GetString("v70r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du rafraichissement des ordres sur démarrage en erreur d&apos;identification.
        ///•	Correction du rafraichissement des heures de rendez-vous.
        ///•	Prise en compte de l&apos;option « activation Visites / Ordres » pour le rafraichissement des rendez-vous..
        /// </summary>
        public static string v70r7 {
            get {
                return ResourceManager.GetString("v70r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 7.1.
        /// </summary>
        public static string v71 {
            get {
                return ResourceManager.GetString("v71", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Gestion d&apos;un nouveau moteur de recherche textuelle plus performant..
        /// </summary>
        public static string v71r1 {
            get {
                return ResourceManager.GetString("v71r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Gestion d&apos;un nouveau moteur de recherche textuelle plus performant.
        ///•	Correction de l&apos;affichage dans la pastille de notifications sur certaines ObdaNor..
        /// </summary>
        public static string v71r2 {
            get {
                return ResourceManager.GetString("v71r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Gestion d&apos;un nouveau moteur de recherche textuelle plus performant..
        ///•	Correction sur l&apos;affichage des cartes d&apos;un quartier avec les moteurs ECL..
        /// </summary>
        public static string v71r3 {
            get {
                return ResourceManager.GetString("v71r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Gestion d&apos;un nouveau moteur de recherche textuelle plus performant.
        ///•	Affichage des critères complets dans le moteur de recherche.
        ///•	Correction sur l&apos;affichage du nom dans le moteur de recherche textuelle..
        /// </summary>
        public static string v71r4 {
            get {
                return ResourceManager.GetString("v71r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 8.0.
        /// </summary>
        public static string v80 {
            get {
                return ResourceManager.GetString("v80", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l’affichage dans les pastilles de notification..
        /// </summary>
        public static string v80r1 {
            get {
                return ResourceManager.GetString("v80r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage dans les pastilles de notification.
        ///•	Correction bug critères moteurs portail / Easy sur des notifications recherches..
        /// </summary>
        public static string v80r2 {
            get {
                return ResourceManager.GetString("v80r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage dans les pastilles de notification.
        ///•	Correction bug critères moteurs portail / Easy sur des notifications recherches.
        ///•	Correction de la date minimum des Visites sur les moteurs Easy..
        /// </summary>
        public static string v80r3 {
            get {
                return ResourceManager.GetString("v80r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage dans les pastilles de notification.
        ///•	Correction bug critères moteurs portail / Easy sur des notifications recherches.
        ///•	Correction de la date minimum des Visites sur les moteurs Easy.
        ///•	Correction du retour plan pour les moteurs Easy..
        /// </summary>
        public static string v80r4 {
            get {
                return ResourceManager.GetString("v80r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage dans les pastilles de notification.
        ///•	Correction bug critères moteurs portail / Easy sur des notifications recherches.
        ///•	Correction de la date minimum des Visites sur les moteurs Easy.
        ///•	Correction du retour plan pour les moteurs Easy.
        ///•	Correction de la durée du clignotement de l&apos;indexeur en erreur..
        /// </summary>
        public static string v80r5 {
            get {
                return ResourceManager.GetString("v80r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de l&apos;affichage dans les pastilles de notification.
        ///•	Correction bug critères moteurs portail / Easy sur des notifications recherches.
        ///•	Correction de la date minimum des Visites sur les moteurs Easy.
        ///•	Correction du retour plan pour les moteurs Easy.
        ///•	Correction de la durée du clignotement de l&apos;indexeur en erreur.
        ///•	Ajout de nouveaux bucket de langue..
        /// </summary>
        public static string v80r6 {
            get {
                return ResourceManager.GetString("v80r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 8.1.
        /// </summary>
        public static string v81 {
            get {
                return ResourceManager.GetString("v81", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android..
        /// </summary>
        public static string v81r1 {
            get {
                return ResourceManager.GetString("v81r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier..
        /// </summary>
        public static string v81r2 {
            get {
                return ResourceManager.GetString("v81r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier.
        ///•	Correction des liens dans le moteur PL..
        /// </summary>
        public static string v81r3 {
            get {
                return ResourceManager.GetString("v81r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier.
        ///•	Correction des liens dans le moteur PL.
        ///•	Correction du plantage au démarrage sur IOS 12.3.1.
        ///.
        /// </summary>
        public static string v81r4 {
            get {
                return ResourceManager.GetString("v81r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier.
        ///•	Correction des liens dans le moteur PL.
        ///•	Correction du plantage au démarrage sur IOS 12.3.1.
        ///•	Correction des demandes d&apos;écoulement PL avec VEFA..
        /// </summary>
        public static string v81r5 {
            get {
                return ResourceManager.GetString("v81r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier.
        ///•	Correction des liens dans le moteur PL.
        ///•	Correction du plantage au démarrage sur IOS 12.3.1.
        ///•	Correction des demandes d&apos;écoulement PL avec VEFA.
        ///•	Correction de l&apos;affichage du Ticket sur les demandes hors métrople et étranger..
        /// </summary>
        public static string v81r6 {
            get {
                return ResourceManager.GetString("v81r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Amélioration de l&apos;affichage des résultats de moteurs de recherche sur Android.
        ///•	Sauvegarde des paramètres d&apos;envoi lors de la demande d&apos;ouverture d&apos;un compte particulier.
        ///•	Correction des liens dans le moteur PL.
        ///•	Correction du plantage au démarrage sur IOS 12.3.1.
        ///•	Correction des demandes d&apos;écoulement PL avec VEFA.
        ///•	Correction de l&apos;affichage du Ticket sur les demandes hors métrople et étranger.
        ///•	Correction du listing de commerciales (Origine)..
        /// </summary>
        public static string v81r7 {
            get {
                return ResourceManager.GetString("v81r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 82.0.
        /// </summary>
        public static string v82 {
            get {
                return ResourceManager.GetString("v82", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS..
        /// </summary>
        public static string v82r1 {
            get {
                return ResourceManager.GetString("v82r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS.
        ///•	Correction de la version OS pour les appels « informations privées ».
        ///.
        /// </summary>
        public static string v82r2 {
            get {
                return ResourceManager.GetString("v82r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS.
        ///•	Correction de la version OS pour les appels « informations privées ».
        ///•	Correction de l&apos;affichage du bouton « retour plan ».
        ///.
        /// </summary>
        public static string v82r3 {
            get {
                return ResourceManager.GetString("v82r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS.
        ///•	Correction de la version OS pour les appels « informations privées ».
        ///•	Correction de l&apos;affichage du bouton « retour plan ».
        ///•	Correction sur certaines urls.
        ///.
        /// </summary>
        public static string v82r4 {
            get {
                return ResourceManager.GetString("v82r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS.
        ///•	Correction de la version OS pour les appels « informations privées ».
        ///•	Correction de l&apos;affichage du bouton « retour plan ».
        ///•	Correction sur certaines urls.
        ///•	Correction des pastilles de notifications des bannières clignotantes.
        ///.
        /// </summary>
        public static string v82r5 {
            get {
                return ResourceManager.GetString("v82r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction de la première icone sur certains écrans 16/9e IOS.
        ///•	Correction de la version OS pour les appels « informations privées ».
        ///•	Correction de l&apos;affichage du bouton « retour plan ».
        ///•	Correction sur certaines urls.
        ///•	Correction des pastilles de notifications des bannières clignotantes.
        ///•	Lecture de l&apos;identifiant unique de l&apos;application BAt Mobile.
        ///.
        /// </summary>
        public static string v82r6 {
            get {
                return ResourceManager.GetString("v82r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.0.
        /// </summary>
        public static string v90 {
            get {
                return ResourceManager.GetString("v90", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’envoi des filtres au moteur.
        ///•	Correction de l’exclusion des annonces.
        ///•	Passage en version 5 de Xamarin..
        /// </summary>
        public static string v90r1 {
            get {
                return ResourceManager.GetString("v90r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’envoi des filtres au moteur.
        ///•	Correction de l’exclusion des annonces.
        ///•	Passage en version 5 de Xamarin.
        ///•	Correction de l’autocomplete dans les moteurs PL..
        /// </summary>
        public static string v90r2 {
            get {
                return ResourceManager.GetString("v90r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’envoi des filtres au moteur.
        ///•	Correction de l’exclusion des annonces.
        ///•	Passage en version 5 de Xamarin.
        ///•	Correction de l’autocomplete dans les moteurs PL.
        ///•	Correction des demandes PL..
        /// </summary>
        public static string v90r3 {
            get {
                return ResourceManager.GetString("v90r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’envoi des filtres au moteur.
        ///•	Correction de l’exclusion des annonces.
        ///•	Passage en version 5 de Xamarin.
        ///•	Correction de l’autocomplete dans les moteurs PL.
        ///•	Correction des demandes PL.
        ///•	Améliorations de l’affichage des annonces neuves..
        /// </summary>
        public static string v90r4 {
            get {
                return ResourceManager.GetString("v90r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.1.
        /// </summary>
        public static string v91 {
            get {
                return ResourceManager.GetString("v91", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.1.2.
        /// </summary>
        public static string v912 {
            get {
                return ResourceManager.GetString("v912", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des guides de saisie..
        /// </summary>
        public static string v912r1 {
            get {
                return ResourceManager.GetString("v912r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des guides de saisie.
        ///•	Correction de la vidéo d&apos;accueil..
        /// </summary>
        public static string v912r2 {
            get {
                return ResourceManager.GetString("v912r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction du rapprochement Bat / Portail (particuliers)..
        /// </summary>
        public static string v91r1 {
            get {
                return ResourceManager.GetString("v91r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.2.
        /// </summary>
        public static string v92 {
            get {
                return ResourceManager.GetString("v92", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’une action restant acitve sur les écrans de troisième niveau..
        /// </summary>
        public static string v92r1 {
            get {
                return ResourceManager.GetString("v92r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’une action restant acitve sur les écrans de troisième niveau.
        ///•	Correction de la réinitialisation du filtre des demandes..
        /// </summary>
        public static string v92r2 {
            get {
                return ResourceManager.GetString("v92r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’une action restant active sur les écrans de troisième niveau.
        ///•	Correction de la réinitialisation du filtre des demandes.
        ///•	Correction de l’affichage de la liste des rendez-vous..
        /// </summary>
        public static string v92r3 {
            get {
                return ResourceManager.GetString("v92r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction d’une action restant active sur les écrans de troisième niveau.
        ///•	Correction de la réinitialisation du filtre des demandes.
        ///•	Correction de la liste des scénarios ( Compte perso ).
        ///•	Correction de l’affichage de la liste des rendez-vous.
        ///•	Correction du plantage au clic sur notification au démarrage..
        /// </summary>
        public static string v92r4 {
            get {
                return ResourceManager.GetString("v92r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.3.
        /// </summary>
        public static string v93 {
            get {
                return ResourceManager.GetString("v93", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE..
        /// </summary>
        public static string v93r1 {
            get {
                return ResourceManager.GetString("v93r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso..
        /// </summary>
        public static string v93r2 {
            get {
                return ResourceManager.GetString("v93r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso.
        ///•	Correction d&apos;un plantage IOS en mode hors ligne..
        /// </summary>
        public static string v93r3 {
            get {
                return ResourceManager.GetString("v93r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso.
        ///•	Correction d&apos;un plantage IOS en mode hors ligne.
        ///•	Ajout de la latitude / longitude pour les intentions d&apos;achat..
        /// </summary>
        public static string v93r4 {
            get {
                return ResourceManager.GetString("v93r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso.
        ///•	Correction d&apos;un plantage IOS en mode hors ligne.
        ///•	Ajout de la latitude / longitude pour les intentions d&apos;achat.
        ///•	Correction des annonces mises en avant..
        /// </summary>
        public static string v93r5 {
            get {
                return ResourceManager.GetString("v93r5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso.
        ///•	Correction d&apos;un plantage IOS en mode hors ligne.
        ///•	Ajout de la latitude / longitude pour les intentions d&apos;achat.
        ///•	Correction des annonces mises en avant.
        ///•	Correction de l&apos;envoi du code commercial pour les dashboards mimelia..
        /// </summary>
        public static string v93r6 {
            get {
                return ResourceManager.GetString("v93r6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des taux d&apos;URGENCE.
        ///•	Correction des scénarios sur les comptes perso.
        ///•	Correction d&apos;un plantage IOS en mode hors ligne.
        ///•	Ajout de la latitude / longitude pour les intentions d&apos;achat.
        ///•	Correction des annonces mises en avant.
        ///•	Correction de l&apos;envoi du code commercial pour les dashboards mimelia.
        ///•	Correction bug d&apos;intentions d&apos;achat dans les dashboards mimelia..
        /// </summary>
        public static string v93r7 {
            get {
                return ResourceManager.GetString("v93r7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version 9.4.
        /// </summary>
        public static string v94 {
            get {
                return ResourceManager.GetString("v94", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des callback si BAt semée sur l&apos;annonce.
        ///.
        /// </summary>
        public static string v94r1 {
            get {
                return ResourceManager.GetString("v94r1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des callback si BAt semée sur l&apos;annonce.
        ///•	Envoi des demandes Offres Seuls et Neuf.
        ///.
        /// </summary>
        public static string v94r2 {
            get {
                return ResourceManager.GetString("v94r2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des callback si BAt semée sur l&apos;annonce.
        ///•	Envoi des demandes Offres Seuls et Neuf.
        ///Correction du retour au plan sur les demandes neuf et offre pure sur les navigateurs.
        ///.
        /// </summary>
        public static string v94r3 {
            get {
                return ResourceManager.GetString("v94r3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des callback si BAt semée sur l&apos;annonce.
        ///•	Envoi des demandes Offres Seuls et Neuf.
        ///Correction du retour au plan sur les demandes neuf et offre pure sur les navigateurs.
        ///•	Visites du jour demi journée en fonction de la matinée ou aprés midi.
        ///.
        /// </summary>
        public static string v94r4 {
            get {
                return ResourceManager.GetString("v94r4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à •	Correction des callback si BAt semée sur l&apos;annonce.
        ///•	Envoi des demandes Offres Seuls et Neuf.
        ///Correction du retour au plan sur les demandes neuf et offre pure sur les navigateurs.
        ///•	Visites du jour demi journée en fonction de la matinée ou aprés midi.
        ///Correction des demandes avec "tous types" pour les listes de diffusion.
        /// </summary>
        public static string v94r5 {
            get {
                return ResourceManager.GetString("v94r5", resourceCulture);
            }
        }
    }
}
