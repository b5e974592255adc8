namespace BatMobile.Wording {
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
    public class Minutes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Minutes() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BatMobile.Wording.Minutes", typeof(Minutes).Assembly);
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
        ///   Recherche une chaîne localisée semblable à absent.
        /// </summary>
        public static string absent {
            get {
                return ResourceManager.GetString("absent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Period d&apos;acceptation.
        /// </summary>
        public static string acceptancePeriod {
            get {
                return ResourceManager.GetString("acceptancePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter mauvais temps.
        /// </summary>
        public static string addingBadWeather {
            get {
                return ResourceManager.GetString("addingBadWeather", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter groupe.
        /// </summary>
        public static string addingGroup {
            get {
                return ResourceManager.GetString("addingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter organisme.
        /// </summary>
        public static string addingOrganisation {
            get {
                return ResourceManager.GetString("addingOrganisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter titre.
        /// </summary>
        public static string addingTitle {
            get {
                return ResourceManager.GetString("addingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter note.
        /// </summary>
        public static string addNote {
            get {
                return ResourceManager.GetString("addNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter une note en dessous.
        /// </summary>
        public static string addNoteBelow {
            get {
                return ResourceManager.GetString("addNoteBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter une note à l&apos;intérieur.
        /// </summary>
        public static string addNoteInside {
            get {
                return ResourceManager.GetString("addNoteInside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un organisme en dessous.
        /// </summary>
        public static string addOrganisationBelow {
            get {
                return ResourceManager.GetString("addOrganisationBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un organisme à l&apos;intérieur.
        /// </summary>
        public static string addOrganisationInside {
            get {
                return ResourceManager.GetString("addOrganisationInside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter une progression.
        /// </summary>
        public static string addProgress {
            get {
                return ResourceManager.GetString("addProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter une tâche à faire.
        /// </summary>
        public static string addTask {
            get {
                return ResourceManager.GetString("addTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter titre.
        /// </summary>
        public static string addTitle {
            get {
                return ResourceManager.GetString("addTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un titre en dessous.
        /// </summary>
        public static string addTitleBelow {
            get {
                return ResourceManager.GetString("addTitleBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un titre à l&apos;intérieur.
        /// </summary>
        public static string addTitleInside {
            get {
                return ResourceManager.GetString("addTitleInside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ordre du jour.
        /// </summary>
        public static string agenda {
            get {
                return ResourceManager.GetString("agenda", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annexes.
        /// </summary>
        public static string appendices {
            get {
                return ResourceManager.GetString("appendices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Feuilles de présence.
        /// </summary>
        public static string attendance {
            get {
                return ResourceManager.GetString("attendance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées à la feuille de présence.
        /// </summary>
        public static string attendancePenalties {
            get {
                return ResourceManager.GetString("attendancePenalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mauvais temps.
        /// </summary>
        public static string badWeather {
            get {
                return ResourceManager.GetString("badWeather", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquer ici afin d&apos;importer un type bad weather.
        /// </summary>
        public static string badWeatherImportHelp {
            get {
                return ResourceManager.GetString("badWeatherImportHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Presse-papier.
        /// </summary>
        public static string clipboard {
            get {
                return ResourceManager.GetString("clipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas d&apos;éléments.
        /// </summary>
        public static string clipboardEmpty {
            get {
                return ResourceManager.GetString("clipboardEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquer ici pour ajouter un élément au presse-papier.
        /// </summary>
        public static string clipboardEmptyHelp {
            get {
                return ResourceManager.GetString("clipboardEmptyHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les éléments et sections ajoutés ou copiés.
        /// </summary>
        public static string clipboardSubtitle {
            get {
                return ResourceManager.GetString("clipboardSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tout replier.
        /// </summary>
        public static string collapseAll {
            get {
                return ResourceManager.GetString("collapseAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des entreprises.
        /// </summary>
        public static string companiesView {
            get {
                return ResourceManager.GetString("companiesView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changement des paramètres de l&apos;entreprise.
        /// </summary>
        public static string companyEdition {
            get {
                return ResourceManager.GetString("companyEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comptes-rendus.
        /// </summary>
        public static string comptesRendus {
            get {
                return ResourceManager.GetString("comptesRendus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Êtes-vous sûr de vouloir supprimer ce CR ?.
        /// </summary>
        public static string confirmDeleteMinute {
            get {
                return ResourceManager.GetString("confirmDeleteMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmez-vous la suppression ?.
        /// </summary>
        public static string confirmDeletion {
            get {
                return ResourceManager.GetString("confirmDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous vraiment supprimer cet élément ?.
        /// </summary>
        public static string confirmItemDeletion {
            get {
                return ResourceManager.GetString("confirmItemDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous vraiment supprimer les éléments sélectionnés ?.
        /// </summary>
        public static string confirmItemsDeletion {
            get {
                return ResourceManager.GetString("confirmItemsDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous vraiment supprimer cette note ?.
        /// </summary>
        public static string confirmNoteDeletion {
            get {
                return ResourceManager.GetString("confirmNoteDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Êtes-vous sûr de vouloir supprimer cette titre ?.
        /// </summary>
        public static string confirmTitleDeletion {
            get {
                return ResourceManager.GetString("confirmTitleDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coordination.
        /// </summary>
        public static string coordination {
            get {
                return ResourceManager.GetString("coordination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Feuille de présence du Coordinateur.
        /// </summary>
        public static string coordinationAttendance {
            get {
                return ResourceManager.GetString("coordinationAttendance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créé.
        /// </summary>
        public static string created {
            get {
                return ResourceManager.GetString("created", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créé le .
        /// </summary>
        public static string createdDate {
            get {
                return ResourceManager.GetString("createdDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modèles de CR.
        /// </summary>
        public static string customizations {
            get {
                return ResourceManager.GetString("customizations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode de sélection de date.
        /// </summary>
        public static string dateSelectionModeTitle {
            get {
                return ResourceManager.GetString("dateSelectionModeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour toutes les semaines.
        /// </summary>
        public static string dateSelectionModeUpdateAllDays {
            get {
                return ResourceManager.GetString("dateSelectionModeUpdateAllDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information &quot;mettre à jour toutes les semaines&quot; ou &quot;mettre à jour tous les jours&quot;.
        /// </summary>
        public static string dateSelectionModeUpdateAllInfo {
            get {
                return ResourceManager.GetString("dateSelectionModeUpdateAllInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode par défaut lorsque &quot;tout mettre à jour&quot; est appelé.
        /// </summary>
        public static string dateSelectionModeUpdateAllTitle {
            get {
                return ResourceManager.GetString("dateSelectionModeUpdateAllTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour tous les jours.
        /// </summary>
        public static string dateSelectionModeUpdateAllWeeks {
            get {
                return ResourceManager.GetString("dateSelectionModeUpdateAllWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dates recommandées.
        /// </summary>
        public static string datesSuggestions {
            get {
                return ResourceManager.GetString("datesSuggestions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à j.
        /// </summary>
        public static string dayLetter {
            get {
                return ResourceManager.GetString("dayLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours.
        /// </summary>
        public static string days {
            get {
                return ResourceManager.GetString("days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par jour.
        /// </summary>
        public static string daysMode {
            get {
                return ResourceManager.GetString("daysMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Définir le mode par défaut.
        /// </summary>
        public static string defaultDateSelectionModeTitle {
            get {
                return ResourceManager.GetString("defaultDateSelectionModeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatique.
        /// </summary>
        public static string delayAuto {
            get {
                return ResourceManager.GetString("delayAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatique : la date doit être renseignée sur cette tâche.
        /// </summary>
        public static string delayAutoDoneInfo {
            get {
                return ResourceManager.GetString("delayAutoDoneInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatique : le retard est calculé en fonction de la date d&apos;aujourd&apos;hui.
        /// </summary>
        public static string delayAutoInfo {
            get {
                return ResourceManager.GetString("delayAutoInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches réalisées en retard.
        /// </summary>
        public static string delayComputationTaskDone {
            get {
                return ResourceManager.GetString("delayComputationTaskDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches à venir en retard.
        /// </summary>
        public static string delayComputationTaskToDo {
            get {
                return ResourceManager.GetString("delayComputationTaskToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calcul.
        /// </summary>
        public static string delayCompute {
            get {
                return ResourceManager.GetString("delayCompute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calculer le retard.
        /// </summary>
        public static string delayComputeSettings {
            get {
                return ResourceManager.GetString("delayComputeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date renseignée.
        /// </summary>
        public static string delayCustomDate {
            get {
                return ResourceManager.GetString("delayCustomDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dates renseignées par l&apos;editeur où la date demandée est utilisée en paramètre de retard.
        /// </summary>
        public static string delayCustomDateDoneInfo {
            get {
                return ResourceManager.GetString("delayCustomDateDoneInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dates renseignées par l&apos;editeur où la date demandée est comparée à la date de réalisation d&apos;un tâche pour le calcul.
        /// </summary>
        public static string delayCustomDateInfo {
            get {
                return ResourceManager.GetString("delayCustomDateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion.
        /// </summary>
        public static string delayManagement {
            get {
                return ResourceManager.GetString("delayManagement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Perte de temps&quot; pour les tâches non réalisées en retard.
        ///- &quot;Temps gagné&quot; pour les tâches réalisées avant le planning prévu.
        ///- &quot;Retard incompressible&quot; pour les tâches réalisées en retard..
        /// </summary>
        public static string delayParametersInfo {
            get {
                return ResourceManager.GetString("delayParametersInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retard: .
        /// </summary>
        public static string delayPrefix {
            get {
                return ResourceManager.GetString("delayPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer un CR.
        /// </summary>
        public static string deleteMinute {
            get {
                return ResourceManager.GetString("deleteMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer cette sous-section {0} ?
        ///Les sections internes seront toutes supprimées.
        ///Cette action est définitive..
        /// </summary>
        public static string deleteSubsectionConfirm {
            get {
                return ResourceManager.GetString("deleteSubsectionConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer cette sous-section {0} ?
        ///Les sections internes seront toutes supprimées.
        ///Cette action est définitive.
        ///
        ///{1} sections internes
        ///{2} sections internes.
        /// </summary>
        public static string deleteSubsectionContent {
            get {
                return ResourceManager.GetString("deleteSubsectionContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des corps d&apos;état.
        /// </summary>
        public static string designationsView {
            get {
                return ResourceManager.GetString("designationsView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fait.
        /// </summary>
        public static string done {
            get {
                return ResourceManager.GetString("done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réalisé le .
        /// </summary>
        public static string doneDate {
            get {
                return ResourceManager.GetString("doneDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déposer un type bad weather.
        /// </summary>
        public static string dropItemHere {
            get {
                return ResourceManager.GetString("dropItemHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tapez votre titre de CR ici.
        /// </summary>
        public static string editMinutePlaceholder {
            get {
                return ResourceManager.GetString("editMinutePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous vraiment vider le presse-papier ?.
        /// </summary>
        public static string emptySections {
            get {
                return ResourceManager.GetString("emptySections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin.
        /// </summary>
        public static string end {
            get {
                return ResourceManager.GetString("end", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Excusé.
        /// </summary>
        public static string excused {
            get {
                return ResourceManager.GetString("excused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avec les dates.
        /// </summary>
        public static string expectedDates {
            get {
                return ResourceManager.GetString("expectedDates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Formatage.
        /// </summary>
        public static string exportSectionFormatting {
            get {
                return ResourceManager.GetString("exportSectionFormatting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en page.
        /// </summary>
        public static string exportSectionPageSetting {
            get {
                return ResourceManager.GetString("exportSectionPageSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sections affichées.
        /// </summary>
        public static string exportSectionSections {
            get {
                return ResourceManager.GetString("exportSectionSections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches &amp; notes libres.
        /// </summary>
        public static string exportSectionTasksNotes {
            get {
                return ResourceManager.GetString("exportSectionTasksNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Données liées aux lots.
        /// </summary>
        public static string exportSectionTrades {
            get {
                return ResourceManager.GetString("exportSectionTrades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à pour le.
        /// </summary>
        public static string forDate {
            get {
                return ResourceManager.GetString("forDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Du.
        /// </summary>
        public static string fromDate {
            get {
                return ResourceManager.GetString("fromDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Historique complet.
        /// </summary>
        public static string fullHistory {
            get {
                return ResourceManager.GetString("fullHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pour information.
        /// </summary>
        public static string fyi {
            get {
                return ResourceManager.GetString("fyi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Général.
        /// </summary>
        public static string general {
            get {
                return ResourceManager.GetString("general", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paramètres généraux.
        /// </summary>
        public static string generalSettings {
            get {
                return ResourceManager.GetString("generalSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Générer historique.
        /// </summary>
        public static string generateHistory {
            get {
                return ResourceManager.GetString("generateHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les comptes-rendus précédents ne contiennent pas cette information.
        /// </summary>
        public static string generateHistoryMessage {
            get {
                return ResourceManager.GetString("generateHistoryMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Générer l&apos;historique n&apos;est disponible que pour le dernier compte rendu.
        /// </summary>
        public static string generateOnNewReportError {
            get {
                return ResourceManager.GetString("generateOnNewReportError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Générez votre premier CR.
        /// </summary>
        public static string generateReport {
            get {
                return ResourceManager.GetString("generateReport", resourceCulture);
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
        ///   Recherche une chaîne localisée semblable à heure.
        /// </summary>
        public static string hour {
            get {
                return ResourceManager.GetString("hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer les notes libres de l&apos;autre chantier en dessous.
        /// </summary>
        public static string importBelowNotesLibres {
            get {
                return ResourceManager.GetString("importBelowNotesLibres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer les notes libres de l&apos;autre chantier en dessous de la section courante.
        /// </summary>
        public static string importInsideNotesLibres {
            get {
                return ResourceManager.GetString("importInsideNotesLibres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importation réussie.
        /// </summary>
        public static string importSuccessful {
            get {
                return ResourceManager.GetString("importSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations.
        /// </summary>
        public static string information {
            get {
                return ResourceManager.GetString("information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En cours.
        /// </summary>
        public static string inProgress {
            get {
                return ResourceManager.GetString("inProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouté au presse-papier.
        /// </summary>
        public static string itemAddedToClipboard {
            get {
                return ResourceManager.GetString("itemAddedToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Copié {0} sous-sections sélectionnées au presse-papier.
        /// </summary>
        public static string itemAndChildrenAddedToClipboard {
            get {
                return ResourceManager.GetString("itemAndChildrenAddedToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivi des intervenants.
        /// </summary>
        public static string lotAttendance {
            get {
                return ResourceManager.GetString("lotAttendance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux entreprises.
        /// </summary>
        public static string lotsCompaniesPenalties {
            get {
                return ResourceManager.GetString("lotsCompaniesPenalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux intervenants.
        /// </summary>
        public static string lotsContactsPenalties {
            get {
                return ResourceManager.GetString("lotsContactsPenalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réunion.
        /// </summary>
        public static string meeting {
            get {
                return ResourceManager.GetString("meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte rendu.
        /// </summary>
        public static string minute {
            get {
                return ResourceManager.GetString("minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du CR.
        /// </summary>
        public static string minuteName {
            get {
                return ResourceManager.GetString("minuteName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez remplir le nom du CR.
        /// </summary>
        public static string minuteNameCannotBeEmpty {
            get {
                return ResourceManager.GetString("minuteNameCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Édition du style du CR.
        /// </summary>
        public static string minuteSettings {
            get {
                return ResourceManager.GetString("minuteSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le changement de modèle de compte rendu supprimera toutes les sections de votre compte rendu. Cette action est irréversible. Confirmez-vous vouloir continuer ?.
        /// </summary>
        public static string minuteTemplateChangeConfirmation {
            get {
                return ResourceManager.GetString("minuteTemplateChangeConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fond des nouvelles sections.
        /// </summary>
        public static string newItemsColor {
            get {
                return ResourceManager.GetString("newItemsColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau compte rendu.
        /// </summary>
        public static string newMinute {
            get {
                return ResourceManager.GetString("newMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prochaine date réunion.
        /// </summary>
        public static string nextMeeting {
            get {
                return ResourceManager.GetString("nextMeeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prochaine réunion demandée le.
        /// </summary>
        public static string nextMeetingRequest {
            get {
                return ResourceManager.GetString("nextMeetingRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas de représentant.
        /// </summary>
        public static string noContact {
            get {
                return ResourceManager.GetString("noContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas de retard.
        /// </summary>
        public static string noDelay {
            get {
                return ResourceManager.GetString("noDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Note.
        /// </summary>
        public static string note {
            get {
                return ResourceManager.GetString("note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modification de la note.
        /// </summary>
        public static string noteEdition {
            get {
                return ResourceManager.GetString("noteEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquez ici afin d&apos;ajouter un note libre.
        /// </summary>
        public static string noteImportHelp {
            get {
                return ResourceManager.GetString("noteImportHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notes.
        /// </summary>
        public static string notes {
            get {
                return ResourceManager.GetString("notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas de commentaires.
        /// </summary>
        public static string noTextContent {
            get {
                return ResourceManager.GetString("noTextContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Organisme.
        /// </summary>
        public static string organisation {
            get {
                return ResourceManager.GetString("organisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autres paramètres.
        /// </summary>
        public static string otherSettings {
            get {
                return ResourceManager.GetString("otherSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités.
        /// </summary>
        public static string penalties {
            get {
                return ResourceManager.GetString("penalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux entreprises.
        /// </summary>
        public static string penaltiesCompany {
            get {
                return ResourceManager.GetString("penaltiesCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux représentants des entreprises.
        /// </summary>
        public static string penaltiesContact {
            get {
                return ResourceManager.GetString("penaltiesContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Grand.
        /// </summary>
        public static string photoSizeLarge {
            get {
                return ResourceManager.GetString("photoSizeLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moyen.
        /// </summary>
        public static string photoSizeMedium {
            get {
                return ResourceManager.GetString("photoSizeMedium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Petit.
        /// </summary>
        public static string photoSizeSmall {
            get {
                return ResourceManager.GetString("photoSizeSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos.
        /// </summary>
        public static string photosSubsection {
            get {
                return ResourceManager.GetString("photosSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lieu.
        /// </summary>
        public static string place {
            get {
                return ResourceManager.GetString("place", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prévue.
        /// </summary>
        public static string planned {
            get {
                return ResourceManager.GetString("planned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planning.
        /// </summary>
        public static string planning {
            get {
                return ResourceManager.GetString("planning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aller à l&apos;élément.
        /// </summary>
        public static string planningGoTo {
            get {
                return ResourceManager.GetString("planningGoTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Masquer l&apos;élément.
        /// </summary>
        public static string planningHideElement {
            get {
                return ResourceManager.GetString("planningHideElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche Réalisée.
        /// </summary>
        public static string planningLegendDoneTask {
            get {
                return ResourceManager.GetString("planningLegendDoneTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date des comptes-rendus.
        /// </summary>
        public static string planningLegendMinuteDate {
            get {
                return ResourceManager.GetString("planningLegendMinuteDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher / Masquer le panneau des éléments.
        /// </summary>
        public static string planningLegendPanelToggle {
            get {
                return ResourceManager.GetString("planningLegendPanelToggle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Légende du planning.
        /// </summary>
        public static string planningLegendPlanningTitle {
            get {
                return ResourceManager.GetString("planningLegendPlanningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période prévue.
        /// </summary>
        public static string planningLegendProjectedPeriod {
            get {
                return ResourceManager.GetString("planningLegendProjectedPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période réelle.
        /// </summary>
        public static string planningLegendRealPeriod {
            get {
                return ResourceManager.GetString("planningLegendRealPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Section.
        /// </summary>
        public static string planningLegendSections {
            get {
                return ResourceManager.GetString("planningLegendSections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retard évalué.
        /// </summary>
        public static string planningLegendTaskDelay {
            get {
                return ResourceManager.GetString("planningLegendTaskDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progression réalisée le.
        /// </summary>
        public static string planningLegendTaskProgression {
            get {
                return ResourceManager.GetString("planningLegendTaskProgression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Légende des tâches.
        /// </summary>
        public static string planningLegendTasksTitle {
            get {
                return ResourceManager.GetString("planningLegendTasksTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Légende.
        /// </summary>
        public static string planningLegendTitle {
            get {
                return ResourceManager.GetString("planningLegendTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date du jour.
        /// </summary>
        public static string planningLegendToday {
            get {
                return ResourceManager.GetString("planningLegendToday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Début évalué/réalisé.
        /// </summary>
        public static string planningLegendTodoLate {
            get {
                return ResourceManager.GetString("planningLegendTodoLate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche À Réaliser.
        /// </summary>
        public static string planningLegendTodoTask {
            get {
                return ResourceManager.GetString("planningLegendTodoTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher l&apos;élément.
        /// </summary>
        public static string planningShowElement {
            get {
                return ResourceManager.GetString("planningShowElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Semaines.
        /// </summary>
        public static string planningViewDays {
            get {
                return ResourceManager.GetString("planningViewDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois.
        /// </summary>
        public static string planningViewMonths {
            get {
                return ResourceManager.GetString("planningViewMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours.
        /// </summary>
        public static string planningViewWeeks {
            get {
                return ResourceManager.GetString("planningViewWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PPSPS.
        /// </summary>
        public static string ppsps {
            get {
                return ResourceManager.GetString("ppsps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PPSPS.
        /// </summary>
        public static string ppspsSubsection {
            get {
                return ResourceManager.GetString("ppspsSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Présent.
        /// </summary>
        public static string present {
            get {
                return ResourceManager.GetString("present", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progression.
        /// </summary>
        public static string progress {
            get {
                return ResourceManager.GetString("progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progression.
        /// </summary>
        public static string progressSubsection {
            get {
                return ResourceManager.GetString("progressSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réel.
        /// </summary>
        public static string real {
            get {
                return ResourceManager.GetString("real", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rappel.
        /// </summary>
        public static string reminder {
            get {
                return ResourceManager.GetString("reminder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer le CR.
        /// </summary>
        public static string renameMinute {
            get {
                return ResourceManager.GetString("renameMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Historique des comptes-rendus.
        /// </summary>
        public static string reportHistory {
            get {
                return ResourceManager.GetString("reportHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Numéro de rapport.
        /// </summary>
        public static string reportNumber {
            get {
                return ResourceManager.GetString("reportNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Représentant.
        /// </summary>
        public static string representative {
            get {
                return ResourceManager.GetString("representative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Demandée.
        /// </summary>
        public static string requested {
            get {
                return ResourceManager.GetString("requested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux qualités des entreprises.
        /// </summary>
        public static string rolesCompaniesPenalties {
            get {
                return ResourceManager.GetString("rolesCompaniesPenalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pénalités liées aux qualités des représentants.
        /// </summary>
        public static string rolesContactsPenalties {
            get {
                return ResourceManager.GetString("rolesContactsPenalties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paramètres des sections.
        /// </summary>
        public static string sectionsSettings {
            get {
                return ResourceManager.GetString("sectionsSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionner le type d&apos;insertion.
        /// </summary>
        public static string selectInsertionType {
            get {
                return ResourceManager.GetString("selectInsertionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montrer tout  .
        /// </summary>
        public static string showAll {
            get {
                return ResourceManager.GetString("showAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actes Spéciaux Habilités.
        /// </summary>
        public static string shsSubsection {
            get {
                return ResourceManager.GetString("shsSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effectif.
        /// </summary>
        public static string staff {
            get {
                return ResourceManager.GetString("staff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effectif de l&apos;entreprise.
        /// </summary>
        public static string staffCompany {
            get {
                return ResourceManager.GetString("staffCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Début.
        /// </summary>
        public static string start {
            get {
                return ResourceManager.GetString("start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Débutée le.
        /// </summary>
        public static string startBy {
            get {
                return ResourceManager.GetString("startBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commencer en ajoutant votre premier élément dans cette section.
        /// </summary>
        public static string startByAddingItem {
            get {
                return ResourceManager.GetString("startByAddingItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Démarrée.
        /// </summary>
        public static string startedDate {
            get {
                return ResourceManager.GetString("startedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commencer avec une section vide.
        /// </summary>
        public static string startEmptySubSection {
            get {
                return ResourceManager.GetString("startEmptySubSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commencez avec un modèle personnalisé ou bien tout construire à partir de zéro avec une section vide ?.
        /// </summary>
        public static string startEmptySubSectionTemplateMessage {
            get {
                return ResourceManager.GetString("startEmptySubSectionTemplateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Section &quot;{0}&quot;.
        /// </summary>
        public static string subsectionEdition {
            get {
                return ResourceManager.GetString("subsectionEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tapez votre titre de section ici.
        /// </summary>
        public static string subsectionEditionPlaceholder {
            get {
                return ResourceManager.GetString("subsectionEditionPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vide.
        /// </summary>
        public static string subsectionEmpty {
            get {
                return ResourceManager.GetString("subsectionEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivi des lots.
        /// </summary>
        public static string suiviLot {
            get {
                return ResourceManager.GetString("suiviLot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour tous les jours.
        /// </summary>
        public static string switchToDaysMode {
            get {
                return ResourceManager.GetString("switchToDaysMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour toutes les semaines.
        /// </summary>
        public static string switchToWeeksMode {
            get {
                return ResourceManager.GetString("switchToWeeksMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche.
        /// </summary>
        public static string task {
            get {
                return ResourceManager.GetString("task", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche réalisée.
        /// </summary>
        public static string taskDone {
            get {
                return ResourceManager.GetString("taskDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche en cours.
        /// </summary>
        public static string taskInProgress {
            get {
                return ResourceManager.GetString("taskInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches réalisées.
        /// </summary>
        public static string tasksDone {
            get {
                return ResourceManager.GetString("tasksDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches en cours.
        /// </summary>
        public static string tasksInProgress {
            get {
                return ResourceManager.GetString("tasksInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches à faire.
        /// </summary>
        public static string tasksToDo {
            get {
                return ResourceManager.GetString("tasksToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâche à faire.
        /// </summary>
        public static string taskToDo {
            get {
                return ResourceManager.GetString("taskToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous Corps d&apos;État.
        /// </summary>
        public static string tceSubsection {
            get {
                return ResourceManager.GetString("tceSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Titre.
        /// </summary>
        public static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modification du titre.
        /// </summary>
        public static string titleEdition {
            get {
                return ResourceManager.GetString("titleEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réunion du jour.
        /// </summary>
        public static string todaysMeeting {
            get {
                return ResourceManager.GetString("todaysMeeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A définir.
        /// </summary>
        public static string toDefine {
            get {
                return ResourceManager.GetString("toDefine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A faire.
        /// </summary>
        public static string todo {
            get {
                return ResourceManager.GetString("todo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effectif total.
        /// </summary>
        public static string totalStaff {
            get {
                return ResourceManager.GetString("totalStaff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des lots.
        /// </summary>
        public static string tradesView {
            get {
                return ResourceManager.GetString("tradesView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Envoyer.
        /// </summary>
        public static string transmit {
            get {
                return ResourceManager.GetString("transmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Env..
        /// </summary>
        public static string transmitShort {
            get {
                return ResourceManager.GetString("transmitShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Corbeille.
        /// </summary>
        public static string trash {
            get {
                return ResourceManager.GetString("trash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Souhaitez-vous supprimer l&apos;élément et ses sous-sections ?.
        /// </summary>
        public static string trashDeleteItemAndChildrenConfirmMessage {
            get {
                return ResourceManager.GetString("trashDeleteItemAndChildrenConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Souhaitez-vous supprimer l&apos;élément ?.
        /// </summary>
        public static string trashDeleteItemConfirmMessage {
            get {
                return ResourceManager.GetString("trashDeleteItemConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La corbeille est vide.
        /// </summary>
        public static string trashEmpty {
            get {
                return ResourceManager.GetString("trashEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les éléments que vous supprimez ne seront plus visibles mais resteront dans votre corbeille.
        /// </summary>
        public static string trashEmptyHelp {
            get {
                return ResourceManager.GetString("trashEmptyHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour toutes les tâches ?.
        /// </summary>
        public static string updateAllTasksConfirm {
            get {
                return ResourceManager.GetString("updateAllTasksConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour toutes les tâches du CR ?
        ///Les tâches des CR précédents ne seront pas modifiées.
        ///L&apos;historique de ce CR sera écrasé et l&apos;action est définitive.
        ///Cette procédure peut prendre un moment..
        /// </summary>
        public static string updateAllTasksConfirmContent {
            get {
                return ResourceManager.GetString("updateAllTasksConfirmContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Urgent.
        /// </summary>
        public static string urgent {
            get {
                return ResourceManager.GetString("urgent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le compte-rendu a été mis à jour avec de nouvelles informations.
        ///
        ///Êtes-vous sur de vouloir conserver le statut des tâches qui ont été marquées en réalisées avant la prochaine réunion ?.
        /// </summary>
        public static string validateKeepTaskDoneConfirmation {
            get {
                return ResourceManager.GetString("validateKeepTaskDoneConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider le compte-rendu.
        /// </summary>
        public static string validateReport {
            get {
                return ResourceManager.GetString("validateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Êtes-vous sûr de vouloir valider le compte-rendu n° {0} du {1}?.
        /// </summary>
        public static string validateReportConfirmation {
            get {
                return ResourceManager.GetString("validateReportConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Succès.
        ///Le compte-rendu est maintenant validé..
        /// </summary>
        public static string validateSuccess {
            get {
                return ResourceManager.GetString("validateSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VIC.
        /// </summary>
        public static string vic {
            get {
                return ResourceManager.GetString("vic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mauvais temps.
        /// </summary>
        public static string weatherEdition {
            get {
                return ResourceManager.GetString("weatherEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mauvais temps.
        /// </summary>
        public static string weatherSubsection {
            get {
                return ResourceManager.GetString("weatherSubsection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à s.
        /// </summary>
        public static string weekLetter {
            get {
                return ResourceManager.GetString("weekLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par semaine.
        /// </summary>
        public static string weeksMode {
            get {
                return ResourceManager.GetString("weeksMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Interne.
        /// </summary>
        public static string xChild {
            get {
                return ResourceManager.GetString("xChild", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Internes.
        /// </summary>
        public static string xChildren {
            get {
                return ResourceManager.GetString("xChildren", resourceCulture);
            }
        }
    }
}
