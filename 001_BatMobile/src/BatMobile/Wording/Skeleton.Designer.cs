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
    public class Skeleton {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Skeleton() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BatMobile.Wording.Skeleton", typeof(Skeleton).Assembly);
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
        
        public static string _new {
            get {
                return ResourceManager.GetString("new", resourceCulture);
            }
        }
        
        public static string a3 {
            get {
                return ResourceManager.GetString("a3", resourceCulture);
            }
        }
        
        public static string a4 {
            get {
                return ResourceManager.GetString("a4", resourceCulture);
            }
        }
        
        public static string accept {
            get {
                return ResourceManager.GetString("accept", resourceCulture);
            }
        }
        
        public static string accessGranted {
            get {
                return ResourceManager.GetString("accessGranted", resourceCulture);
            }
        }
        
        public static string accessNotGranted {
            get {
                return ResourceManager.GetString("accessNotGranted", resourceCulture);
            }
        }
        
        public static string activate {
            get {
                return ResourceManager.GetString("activate", resourceCulture);
            }
        }
        
        public static string active {
            get {
                return ResourceManager.GetString("active", resourceCulture);
            }
        }
        
        public static string address {
            get {
                return ResourceManager.GetString("address", resourceCulture);
            }
        }
        
        public static string administrateur {
            get {
                return ResourceManager.GetString("administrateur", resourceCulture);
            }
        }
        
        public static string alwaysSend {
            get {
                return ResourceManager.GetString("alwaysSend", resourceCulture);
            }
        }
        
        public static string androidPhotoIntegrated {
            get {
                return ResourceManager.GetString("androidPhotoIntegrated", resourceCulture);
            }
        }
        
        public static string annotationCancelMsg {
            get {
                return ResourceManager.GetString("annotationCancelMsg", resourceCulture);
            }
        }
        
        public static string annotationCancelTitle {
            get {
                return ResourceManager.GetString("annotationCancelTitle", resourceCulture);
            }
        }
        
        public static string archived {
            get {
                return ResourceManager.GetString("archived", resourceCulture);
            }
        }
        
        public static string authenticationUnknownError {
            get {
                return ResourceManager.GetString("authenticationUnknownError", resourceCulture);
            }
        }
        
        public static string authLaunchDemo1 {
            get {
                return ResourceManager.GetString("authLaunchDemo1", resourceCulture);
            }
        }
        
        public static string authLaunchDemo2 {
            get {
                return ResourceManager.GetString("authLaunchDemo2", resourceCulture);
            }
        }
        
        public static string auto {
            get {
                return ResourceManager.GetString("auto", resourceCulture);
            }
        }
        
        public static string autoHost {
            get {
                return ResourceManager.GetString("autoHost", resourceCulture);
            }
        }
        
        public static string autoSettings {
            get {
                return ResourceManager.GetString("autoSettings", resourceCulture);
            }
        }
        
        public static string back {
            get {
                return ResourceManager.GetString("back", resourceCulture);
            }
        }
        
        public static string bankCheck {
            get {
                return ResourceManager.GetString("bankCheck", resourceCulture);
            }
        }
        
        public static string bankTransfer {
            get {
                return ResourceManager.GetString("bankTransfer", resourceCulture);
            }
        }
        
        public static string beginAction {
            get {
                return ResourceManager.GetString("beginAction", resourceCulture);
            }
        }
        
        public static string blank {
            get {
                return ResourceManager.GetString("blank", resourceCulture);
            }
        }
        
        public static string byAlpha {
            get {
                return ResourceManager.GetString("byAlpha", resourceCulture);
            }
        }
        
        public static string byDefault {
            get {
                return ResourceManager.GetString("byDefault", resourceCulture);
            }
        }
        
        public static string byType {
            get {
                return ResourceManager.GetString("byType", resourceCulture);
            }
        }
        
        public static string call {
            get {
                return ResourceManager.GetString("call", resourceCulture);
            }
        }
        
        public static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        public static string cancelNavFormCancelCreation {
            get {
                return ResourceManager.GetString("cancelNavFormCancelCreation", resourceCulture);
            }
        }
        
        public static string cancelNavFormCancelCreationTitle {
            get {
                return ResourceManager.GetString("cancelNavFormCancelCreationTitle", resourceCulture);
            }
        }
        
        public static string cancelNavFormCancelModif {
            get {
                return ResourceManager.GetString("cancelNavFormCancelModif", resourceCulture);
            }
        }
        
        public static string cancelNavFormCancelModifTitle {
            get {
                return ResourceManager.GetString("cancelNavFormCancelModifTitle", resourceCulture);
            }
        }
        
        public static string cancelReminder {
            get {
                return ResourceManager.GetString("cancelReminder", resourceCulture);
            }
        }
        
        public static string cannotOpenApp {
            get {
                return ResourceManager.GetString("cannotOpenApp", resourceCulture);
            }
        }
        
        public static string cantInterpret {
            get {
                return ResourceManager.GetString("cantInterpret", resourceCulture);
            }
        }
        
        public static string cantInterpretQRCode {
            get {
                return ResourceManager.GetString("cantInterpretQRCode", resourceCulture);
            }
        }
        
        public static string cantOpenPdf {
            get {
                return ResourceManager.GetString("cantOpenPdf", resourceCulture);
            }
        }
        
        public static string centimeter {
            get {
                return ResourceManager.GetString("centimeter", resourceCulture);
            }
        }
        
        public static string centimeterSymbol {
            get {
                return ResourceManager.GetString("centimeterSymbol", resourceCulture);
            }
        }
        
        public static string changesLost {
            get {
                return ResourceManager.GetString("changesLost", resourceCulture);
            }
        }
        
        public static string clickToGetHelp {
            get {
                return ResourceManager.GetString("clickToGetHelp", resourceCulture);
            }
        }
        
        public static string closeButton {
            get {
                return ResourceManager.GetString("closeButton", resourceCulture);
            }
        }
        
        public static string cloudDisabled {
            get {
                return ResourceManager.GetString("cloudDisabled", resourceCulture);
            }
        }
        
        public static string colon {
            get {
                return ResourceManager.GetString("colon", resourceCulture);
            }
        }
        
        public static string color {
            get {
                return ResourceManager.GetString("color", resourceCulture);
            }
        }
        
        public static string colorFill {
            get {
                return ResourceManager.GetString("colorFill", resourceCulture);
            }
        }
        
        public static string colorStroke {
            get {
                return ResourceManager.GetString("colorStroke", resourceCulture);
            }
        }
        
        public static string comments {
            get {
                return ResourceManager.GetString("comments", resourceCulture);
            }
        }
        
        public static string commentsNeedSynchro {
            get {
                return ResourceManager.GetString("commentsNeedSynchro", resourceCulture);
            }
        }
        
        public static string company {
            get {
                return ResourceManager.GetString("company", resourceCulture);
            }
        }
        
        public static string confirm {
            get {
                return ResourceManager.GetString("confirm", resourceCulture);
            }
        }
        
        public static string confirmLeaveEditionContent {
            get {
                return ResourceManager.GetString("confirmLeaveEditionContent", resourceCulture);
            }
        }
        
        public static string confirmLeaveEditionTitle {
            get {
                return ResourceManager.GetString("confirmLeaveEditionTitle", resourceCulture);
            }
        }
        
        public static string confpolicy {
            get {
                return ResourceManager.GetString("confpolicy", resourceCulture);
            }
        }
        
        public static string connecFailedTitle {
            get {
                return ResourceManager.GetString("connecFailedTitle", resourceCulture);
            }
        }
        
        public static string connection {
            get {
                return ResourceManager.GetString("connection", resourceCulture);
            }
        }
        
        public static string contact {
            get {
                return ResourceManager.GetString("contact", resourceCulture);
            }
        }
        
        public static string contactCommercial {
            get {
                return ResourceManager.GetString("contactCommercial", resourceCulture);
            }
        }
        
        public static string contactPhone {
            get {
                return ResourceManager.GetString("contactPhone", resourceCulture);
            }
        }
        
        public static string contactSupport {
            get {
                return ResourceManager.GetString("contactSupport", resourceCulture);
            }
        }
        
        public static string contactTitle {
            get {
                return ResourceManager.GetString("contactTitle", resourceCulture);
            }
        }
        
        public static string contactUs {
            get {
                return ResourceManager.GetString("contactUs", resourceCulture);
            }
        }
        
        public static string contactWebsite {
            get {
                return ResourceManager.GetString("contactWebsite", resourceCulture);
            }
        }
        
        public static string context {
            get {
                return ResourceManager.GetString("context", resourceCulture);
            }
        }
        
        public static string continueAction {
            get {
                return ResourceManager.GetString("continueAction", resourceCulture);
            }
        }
        
        public static string copy {
            get {
                return ResourceManager.GetString("copy", resourceCulture);
            }
        }
        
        public static string country {
            get {
                return ResourceManager.GetString("country", resourceCulture);
            }
        }
        
        public static string countSynchronizedPlans {
            get {
                return ResourceManager.GetString("countSynchronizedPlans", resourceCulture);
            }
        }
        
        public static string crashMessage {
            get {
                return ResourceManager.GetString("crashMessage", resourceCulture);
            }
        }
        
        public static string creationDefectHistory {
            get {
                return ResourceManager.GetString("creationDefectHistory", resourceCulture);
            }
        }
        
        public static string crop {
            get {
                return ResourceManager.GetString("crop", resourceCulture);
            }
        }
        
        public static string custom {
            get {
                return ResourceManager.GetString("custom", resourceCulture);
            }
        }
        
        public static string dataError {
            get {
                return ResourceManager.GetString("dataError", resourceCulture);
            }
        }
        
        public static string dataRetrieve {
            get {
                return ResourceManager.GetString("dataRetrieve", resourceCulture);
            }
        }
        
        public static string dataUpdate {
            get {
                return ResourceManager.GetString("dataUpdate", resourceCulture);
            }
        }
        
        public static string dateErrorMsg {
            get {
                return ResourceManager.GetString("dateErrorMsg", resourceCulture);
            }
        }
        
        public static string dateErrorTitle {
            get {
                return ResourceManager.GetString("dateErrorTitle", resourceCulture);
            }
        }
        
        public static string deactivate {
            get {
                return ResourceManager.GetString("deactivate", resourceCulture);
            }
        }
        
        public static string deleteElementConfirm {
            get {
                return ResourceManager.GetString("deleteElementConfirm", resourceCulture);
            }
        }
        
        public static string deleteFileConfirm {
            get {
                return ResourceManager.GetString("deleteFileConfirm", resourceCulture);
            }
        }
        
        public static string deleteRelance {
            get {
                return ResourceManager.GetString("deleteRelance", resourceCulture);
            }
        }
        
        public static string demoExit {
            get {
                return ResourceManager.GetString("demoExit", resourceCulture);
            }
        }
        
        public static string demoFormAlreadySentValidation {
            get {
                return ResourceManager.GetString("demoFormAlreadySentValidation", resourceCulture);
            }
        }
        
        public static string demoFormError {
            get {
                return ResourceManager.GetString("demoFormError", resourceCulture);
            }
        }
        
        public static string demoFormNoConnection {
            get {
                return ResourceManager.GetString("demoFormNoConnection", resourceCulture);
            }
        }
        
        public static string demoFormSuccess {
            get {
                return ResourceManager.GetString("demoFormSuccess", resourceCulture);
            }
        }
        
        public static string demoFormTitle {
            get {
                return ResourceManager.GetString("demoFormTitle", resourceCulture);
            }
        }
        
        public static string demoInfosData {
            get {
                return ResourceManager.GetString("demoInfosData", resourceCulture);
            }
        }
        
        public static string demoInfosInfo {
            get {
                return ResourceManager.GetString("demoInfosInfo", resourceCulture);
            }
        }
        
        public static string demoInfosSynchro {
            get {
                return ResourceManager.GetString("demoInfosSynchro", resourceCulture);
            }
        }
        
        public static string demoInfosTitle {
            get {
                return ResourceManager.GetString("demoInfosTitle", resourceCulture);
            }
        }
        
        public static string demoIntro {
            get {
                return ResourceManager.GetString("demoIntro", resourceCulture);
            }
        }
        
        public static string demoIntroTitle {
            get {
                return ResourceManager.GetString("demoIntroTitle", resourceCulture);
            }
        }
        
        public static string details {
            get {
                return ResourceManager.GetString("details", resourceCulture);
            }
        }
        
        public static string differentPasswords {
            get {
                return ResourceManager.GetString("differentPasswords", resourceCulture);
            }
        }
        
        public static string documentationChoiceStandard {
            get {
                return ResourceManager.GetString("documentationChoiceStandard", resourceCulture);
            }
        }
        
        public static string documentationChoiceSubcontractor {
            get {
                return ResourceManager.GetString("documentationChoiceSubcontractor", resourceCulture);
            }
        }
        
        public static string documentationChoiceTitle {
            get {
                return ResourceManager.GetString("documentationChoiceTitle", resourceCulture);
            }
        }
        
        public static string doNotAskAgain {
            get {
                return ResourceManager.GetString("doNotAskAgain", resourceCulture);
            }
        }
        
        public static string doNotSend {
            get {
                return ResourceManager.GetString("doNotSend", resourceCulture);
            }
        }
        
        public static string dontWarnMeAgain {
            get {
                return ResourceManager.GetString("dontWarnMeAgain", resourceCulture);
            }
        }
        
        public static string download {
            get {
                return ResourceManager.GetString("download", resourceCulture);
            }
        }
        
        public static string downloadBegin {
            get {
                return ResourceManager.GetString("downloadBegin", resourceCulture);
            }
        }
        
        public static string downloadCompletedTitle {
            get {
                return ResourceManager.GetString("downloadCompletedTitle", resourceCulture);
            }
        }
        
        public static string downloadDocument {
            get {
                return ResourceManager.GetString("downloadDocument", resourceCulture);
            }
        }
        
        public static string downloadDocumentBegin {
            get {
                return ResourceManager.GetString("downloadDocumentBegin", resourceCulture);
            }
        }
        
        public static string downloadDocumentError {
            get {
                return ResourceManager.GetString("downloadDocumentError", resourceCulture);
            }
        }
        
        public static string downloadDocumentFinished {
            get {
                return ResourceManager.GetString("downloadDocumentFinished", resourceCulture);
            }
        }
        
        public static string downloadDocumentsBegin {
            get {
                return ResourceManager.GetString("downloadDocumentsBegin", resourceCulture);
            }
        }
        
        public static string downloadEnded {
            get {
                return ResourceManager.GetString("downloadEnded", resourceCulture);
            }
        }
        
        public static string downloadError {
            get {
                return ResourceManager.GetString("downloadError", resourceCulture);
            }
        }
        
        public static string downloadMultipleFilesConfirm {
            get {
                return ResourceManager.GetString("downloadMultipleFilesConfirm", resourceCulture);
            }
        }
        
        public static string downloadNotification {
            get {
                return ResourceManager.GetString("downloadNotification", resourceCulture);
            }
        }
        
        public static string downloadRunning {
            get {
                return ResourceManager.GetString("downloadRunning", resourceCulture);
            }
        }
        
        public static string editCommentPlaceholder {
            get {
                return ResourceManager.GetString("editCommentPlaceholder", resourceCulture);
            }
        }
        
        public static string editionTitle {
            get {
                return ResourceManager.GetString("editionTitle", resourceCulture);
            }
        }
        
        public static string email {
            get {
                return ResourceManager.GetString("email", resourceCulture);
            }
        }
        
        public static string entering {
            get {
                return ResourceManager.GetString("entering", resourceCulture);
            }
        }
        
        public static string erase {
            get {
                return ResourceManager.GetString("erase", resourceCulture);
            }
        }
        
        public static string eraser {
            get {
                return ResourceManager.GetString("eraser", resourceCulture);
            }
        }
        
        public static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        
        public static string errorResourceRecovery {
            get {
                return ResourceManager.GetString("errorResourceRecovery", resourceCulture);
            }
        }
        
        public static string exclamationMark {
            get {
                return ResourceManager.GetString("exclamationMark", resourceCulture);
            }
        }
        
        public static string exit {
            get {
                return ResourceManager.GetString("exit", resourceCulture);
            }
        }
        
        public static string expired {
            get {
                return ResourceManager.GetString("expired", resourceCulture);
            }
        }
        
        public static string expiredSession {
            get {
                return ResourceManager.GetString("expiredSession", resourceCulture);
            }
        }
        
        public static string exportOptionsMessage {
            get {
                return ResourceManager.GetString("exportOptionsMessage", resourceCulture);
            }
        }
        
        public static string exportRequestSent {
            get {
                return ResourceManager.GetString("exportRequestSent", resourceCulture);
            }
        }
        
        public static string exportTemplateOverride {
            get {
                return ResourceManager.GetString("exportTemplateOverride", resourceCulture);
            }
        }
        
        public static string exportTitle {
            get {
                return ResourceManager.GetString("exportTitle", resourceCulture);
            }
        }
        
        public static string filters {
            get {
                return ResourceManager.GetString("filters", resourceCulture);
            }
        }
        
        public static string firstName {
            get {
                return ResourceManager.GetString("firstName", resourceCulture);
            }
        }
        
        public static string foot {
            get {
                return ResourceManager.GetString("foot", resourceCulture);
            }
        }
        
        public static string footSymbol {
            get {
                return ResourceManager.GetString("footSymbol", resourceCulture);
            }
        }
        
        public static string forgotPassword {
            get {
                return ResourceManager.GetString("forgotPassword", resourceCulture);
            }
        }
        
        public static string from {
            get {
                return ResourceManager.GetString("from", resourceCulture);
            }
        }
        
        public static string generate {
            get {
                return ResourceManager.GetString("generate", resourceCulture);
            }
        }
        
        public static string generateDocument {
            get {
                return ResourceManager.GetString("generateDocument", resourceCulture);
            }
        }
        
        public static string helpCenter {
            get {
                return ResourceManager.GetString("helpCenter", resourceCulture);
            }
        }
        
        public static string hereLink {
            get {
                return ResourceManager.GetString("hereLink", resourceCulture);
            }
        }
        
        public static string historyNeedSynchro {
            get {
                return ResourceManager.GetString("historyNeedSynchro", resourceCulture);
            }
        }
        
        public static string host {
            get {
                return ResourceManager.GetString("host", resourceCulture);
            }
        }
        
        public static string imageCancelMsg {
            get {
                return ResourceManager.GetString("imageCancelMsg", resourceCulture);
            }
        }
        
        public static string imageCancelTitle {
            get {
                return ResourceManager.GetString("imageCancelTitle", resourceCulture);
            }
        }
        
        public static string impossibleRecovery {
            get {
                return ResourceManager.GetString("impossibleRecovery", resourceCulture);
            }
        }
        
        public static string inactive {
            get {
                return ResourceManager.GetString("inactive", resourceCulture);
            }
        }
        
        public static string inch {
            get {
                return ResourceManager.GetString("inch", resourceCulture);
            }
        }
        
        public static string inchSymbol {
            get {
                return ResourceManager.GetString("inchSymbol", resourceCulture);
            }
        }
        
        public static string information {
            get {
                return ResourceManager.GetString("information", resourceCulture);
            }
        }
        
        public static string informations {
            get {
                return ResourceManager.GetString("informations", resourceCulture);
            }
        }
        
        public static string interConnectionLost {
            get {
                return ResourceManager.GetString("interConnectionLost", resourceCulture);
            }
        }
        
        public static string internetConnection {
            get {
                return ResourceManager.GetString("internetConnection", resourceCulture);
            }
        }
        
        public static string invalidEmail {
            get {
                return ResourceManager.GetString("invalidEmail", resourceCulture);
            }
        }
        
        public static string iOSFileDownloaded {
            get {
                return ResourceManager.GetString("iOSFileDownloaded", resourceCulture);
            }
        }
        
        public static string lastName {
            get {
                return ResourceManager.GetString("lastName", resourceCulture);
            }
        }
        
        public static string later {
            get {
                return ResourceManager.GetString("later", resourceCulture);
            }
        }
        
        public static string legend {
            get {
                return ResourceManager.GetString("legend", resourceCulture);
            }
        }
        
        public static string link {
            get {
                return ResourceManager.GetString("link", resourceCulture);
            }
        }
        
        public static string logoutMsg {
            get {
                return ResourceManager.GetString("logoutMsg", resourceCulture);
            }
        }
        
        public static string logoutNeedSynchronizationConfirm {
            get {
                return ResourceManager.GetString("logoutNeedSynchronizationConfirm", resourceCulture);
            }
        }
        
        public static string logoutTitle {
            get {
                return ResourceManager.GetString("logoutTitle", resourceCulture);
            }
        }
        
        public static string mailFormatInvalid {
            get {
                return ResourceManager.GetString("mailFormatInvalid", resourceCulture);
            }
        }
        
        public static string maintenanceInProgress {
            get {
                return ResourceManager.GetString("maintenanceInProgress", resourceCulture);
            }
        }
        
        public static string meter {
            get {
                return ResourceManager.GetString("meter", resourceCulture);
            }
        }
        
        public static string meterSymbol {
            get {
                return ResourceManager.GetString("meterSymbol", resourceCulture);
            }
        }
        
        public static string modificationsSaved {
            get {
                return ResourceManager.GetString("modificationsSaved", resourceCulture);
            }
        }
        
        public static string modifyNotifications {
            get {
                return ResourceManager.GetString("modifyNotifications", resourceCulture);
            }
        }
        
        public static string modifyPassword {
            get {
                return ResourceManager.GetString("modifyPassword", resourceCulture);
            }
        }
        
        public static string module {
            get {
                return ResourceManager.GetString("module", resourceCulture);
            }
        }
        
        public static string moduleAndName {
            get {
                return ResourceManager.GetString("moduleAndName", resourceCulture);
            }
        }
        
        public static string multiLevelApprove {
            get {
                return ResourceManager.GetString("multiLevelApprove", resourceCulture);
            }
        }
        
        public static string multiLevelCancelApproval {
            get {
                return ResourceManager.GetString("multiLevelCancelApproval", resourceCulture);
            }
        }
        
        public static string multiLevelCancelReassign {
            get {
                return ResourceManager.GetString("multiLevelCancelReassign", resourceCulture);
            }
        }
        
        public static string multiLevelReassign {
            get {
                return ResourceManager.GetString("multiLevelReassign", resourceCulture);
            }
        }
        
        public static string multiLevelRefuse {
            get {
                return ResourceManager.GetString("multiLevelRefuse", resourceCulture);
            }
        }
        
        public static string name {
            get {
                return ResourceManager.GetString("name", resourceCulture);
            }
        }
        
        public static string neededToValidate {
            get {
                return ResourceManager.GetString("neededToValidate", resourceCulture);
            }
        }
        
        public static string networkSettingsTitle {
            get {
                return ResourceManager.GetString("networkSettingsTitle", resourceCulture);
            }
        }
        
        public static string newCommentPlaceholder {
            get {
                return ResourceManager.GetString("newCommentPlaceholder", resourceCulture);
            }
        }
        
        public static string newF {
            get {
                return ResourceManager.GetString("newF", resourceCulture);
            }
        }
        
        public static string next {
            get {
                return ResourceManager.GetString("next", resourceCulture);
            }
        }
        
        public static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        public static string noAccessToContent {
            get {
                return ResourceManager.GetString("noAccessToContent", resourceCulture);
            }
        }
        
        public static string noConnection {
            get {
                return ResourceManager.GetString("noConnection", resourceCulture);
            }
        }
        
        public static string noDataAvailable {
            get {
                return ResourceManager.GetString("noDataAvailable", resourceCulture);
            }
        }
        
        public static string noHistory {
            get {
                return ResourceManager.GetString("noHistory", resourceCulture);
            }
        }
        
        public static string noInternetConnection {
            get {
                return ResourceManager.GetString("noInternetConnection", resourceCulture);
            }
        }
        
        public static string noInternetConnectionRetry {
            get {
                return ResourceManager.GetString("noInternetConnectionRetry", resourceCulture);
            }
        }
        
        public static string noName {
            get {
                return ResourceManager.GetString("noName", resourceCulture);
            }
        }
        
        public static string nonAuthorizedAction {
            get {
                return ResourceManager.GetString("nonAuthorizedAction", resourceCulture);
            }
        }
        
        public static string noSelectedElement {
            get {
                return ResourceManager.GetString("noSelectedElement", resourceCulture);
            }
        }
        
        public static string noSuggestion {
            get {
                return ResourceManager.GetString("noSuggestion", resourceCulture);
            }
        }
        
        public static string noTemplate {
            get {
                return ResourceManager.GetString("noTemplate", resourceCulture);
            }
        }
        
        public static string noTitle {
            get {
                return ResourceManager.GetString("noTitle", resourceCulture);
            }
        }
        
        public static string noValue_f {
            get {
                return ResourceManager.GetString("noValue_f", resourceCulture);
            }
        }
        
        public static string noValue_m {
            get {
                return ResourceManager.GetString("noValue_m", resourceCulture);
            }
        }
        
        public static string number {
            get {
                return ResourceManager.GetString("number", resourceCulture);
            }
        }
        
        public static string numberLitteral {
            get {
                return ResourceManager.GetString("numberLitteral", resourceCulture);
            }
        }
        
        public static string numberUppercase {
            get {
                return ResourceManager.GetString("numberUppercase", resourceCulture);
            }
        }
        
        public static string offLineModeError {
            get {
                return ResourceManager.GetString("offLineModeError", resourceCulture);
            }
        }
        
        public static string offLineModeReason {
            get {
                return ResourceManager.GetString("offLineModeReason", resourceCulture);
            }
        }
        
        public static string ok {
            get {
                return ResourceManager.GetString("ok", resourceCulture);
            }
        }
        
        public static string onColon {
            get {
                return ResourceManager.GetString("onColon", resourceCulture);
            }
        }
        
        public static string onlineSupport {
            get {
                return ResourceManager.GetString("onlineSupport", resourceCulture);
            }
        }
        
        public static string open {
            get {
                return ResourceManager.GetString("open", resourceCulture);
            }
        }
        
        public static string openDoc {
            get {
                return ResourceManager.GetString("openDoc", resourceCulture);
            }
        }
        
        public static string options {
            get {
                return ResourceManager.GetString("options", resourceCulture);
            }
        }
        
        public static string or {
            get {
                return ResourceManager.GetString("or", resourceCulture);
            }
        }
        
        public static string other {
            get {
                return ResourceManager.GetString("other", resourceCulture);
            }
        }
        
        public static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        public static string passwordConditionBlackList {
            get {
                return ResourceManager.GetString("passwordConditionBlackList", resourceCulture);
            }
        }
        
        public static string passwordConditionCharacters {
            get {
                return ResourceManager.GetString("passwordConditionCharacters", resourceCulture);
            }
        }
        
        public static string passwordConditionConfirmation {
            get {
                return ResourceManager.GetString("passwordConditionConfirmation", resourceCulture);
            }
        }
        
        public static string passwordConditionLength {
            get {
                return ResourceManager.GetString("passwordConditionLength", resourceCulture);
            }
        }
        
        public static string passwordConditionNumber {
            get {
                return ResourceManager.GetString("passwordConditionNumber", resourceCulture);
            }
        }
        
        public static string passwordConditionUpper {
            get {
                return ResourceManager.GetString("passwordConditionUpper", resourceCulture);
            }
        }
        
        public static string passwordConfirmation {
            get {
                return ResourceManager.GetString("passwordConfirmation", resourceCulture);
            }
        }
        
        public static string passwordHint {
            get {
                return ResourceManager.GetString("passwordHint", resourceCulture);
            }
        }
        
        public static string passwordModificationInfo {
            get {
                return ResourceManager.GetString("passwordModificationInfo", resourceCulture);
            }
        }
        
        public static string passwordNew {
            get {
                return ResourceManager.GetString("passwordNew", resourceCulture);
            }
        }
        
        public static string paste {
            get {
                return ResourceManager.GetString("paste", resourceCulture);
            }
        }
        
        public static string payment {
            get {
                return ResourceManager.GetString("payment", resourceCulture);
            }
        }
        
        public static string permissionError {
            get {
                return ResourceManager.GetString("permissionError", resourceCulture);
            }
        }
        
        public static string permissionNotGranted {
            get {
                return ResourceManager.GetString("permissionNotGranted", resourceCulture);
            }
        }
        
        public static string personNameInvalidCharactersMessage {
            get {
                return ResourceManager.GetString("personNameInvalidCharactersMessage", resourceCulture);
            }
        }
        
        public static string phone {
            get {
                return ResourceManager.GetString("phone", resourceCulture);
            }
        }
        
        public static string photoError {
            get {
                return ResourceManager.GetString("photoError", resourceCulture);
            }
        }
        
        public static string photoError2 {
            get {
                return ResourceManager.GetString("photoError2", resourceCulture);
            }
        }
        
        public static string photoErrorTitle {
            get {
                return ResourceManager.GetString("photoErrorTitle", resourceCulture);
            }
        }
        
        public static string photosAccessDenied {
            get {
                return ResourceManager.GetString("photosAccessDenied", resourceCulture);
            }
        }
        
        public static string photosAccessRequired {
            get {
                return ResourceManager.GetString("photosAccessRequired", resourceCulture);
            }
        }
        
        public static string planLegendAsteriskText {
            get {
                return ResourceManager.GetString("planLegendAsteriskText", resourceCulture);
            }
        }
        
        public static string planLegendAsteriskTitle {
            get {
                return ResourceManager.GetString("planLegendAsteriskTitle", resourceCulture);
            }
        }
        
        public static string planLegendCloseText {
            get {
                return ResourceManager.GetString("planLegendCloseText", resourceCulture);
            }
        }
        
        public static string planLegendLightDefectText {
            get {
                return ResourceManager.GetString("planLegendLightDefectText", resourceCulture);
            }
        }
        
        public static string planLegendLightDefectTitle {
            get {
                return ResourceManager.GetString("planLegendLightDefectTitle", resourceCulture);
            }
        }
        
        public static string planLegendLinkGdcText {
            get {
                return ResourceManager.GetString("planLegendLinkGdcText", resourceCulture);
            }
        }
        
        public static string planLegendLinkGdcTitle {
            get {
                return ResourceManager.GetString("planLegendLinkGdcTitle", resourceCulture);
            }
        }
        
        public static string planLegendSolidDefectText {
            get {
                return ResourceManager.GetString("planLegendSolidDefectText", resourceCulture);
            }
        }
        
        public static string planLegendSolidDefectTitle {
            get {
                return ResourceManager.GetString("planLegendSolidDefectTitle", resourceCulture);
            }
        }
        
        public static string planLegendStatesTitle {
            get {
                return ResourceManager.GetString("planLegendStatesTitle", resourceCulture);
            }
        }
        
        public static string planLegendTitle {
            get {
                return ResourceManager.GetString("planLegendTitle", resourceCulture);
            }
        }
        
        public static string planSelection {
            get {
                return ResourceManager.GetString("planSelection", resourceCulture);
            }
        }
        
        public static string port {
            get {
                return ResourceManager.GetString("port", resourceCulture);
            }
        }
        
        public static string poweredBy {
            get {
                return ResourceManager.GetString("poweredBy", resourceCulture);
            }
        }
        
        public static string presynchroSubtitle {
            get {
                return ResourceManager.GetString("presynchroSubtitle", resourceCulture);
            }
        }
        
        public static string presynchroTitle {
            get {
                return ResourceManager.GetString("presynchroTitle", resourceCulture);
            }
        }
        
        public static string purge {
            get {
                return ResourceManager.GetString("purge", resourceCulture);
            }
        }
        
        public static string purgeEndMsg {
            get {
                return ResourceManager.GetString("purgeEndMsg", resourceCulture);
            }
        }
        
        public static string purgeMsg {
            get {
                return ResourceManager.GetString("purgeMsg", resourceCulture);
            }
        }
        
        public static string purgeTitle {
            get {
                return ResourceManager.GetString("purgeTitle", resourceCulture);
            }
        }
        
        public static string qrCodeScanTitle {
            get {
                return ResourceManager.GetString("qrCodeScanTitle", resourceCulture);
            }
        }
        
        public static string questionMark {
            get {
                return ResourceManager.GetString("questionMark", resourceCulture);
            }
        }
        
        public static string quickCreationTitle {
            get {
                return ResourceManager.GetString("quickCreationTitle", resourceCulture);
            }
        }
        
        public static string recyclebin {
            get {
                return ResourceManager.GetString("recyclebin", resourceCulture);
            }
        }
        
        public static string refresh {
            get {
                return ResourceManager.GetString("refresh", resourceCulture);
            }
        }
        
        public static string refuse {
            get {
                return ResourceManager.GetString("refuse", resourceCulture);
            }
        }
        
        public static string relanceMultiplePrepare {
            get {
                return ResourceManager.GetString("relanceMultiplePrepare", resourceCulture);
            }
        }
        
        public static string relanceMultiplePrepareError {
            get {
                return ResourceManager.GetString("relanceMultiplePrepareError", resourceCulture);
            }
        }
        
        public static string relanceMultipleSubtitle {
            get {
                return ResourceManager.GetString("relanceMultipleSubtitle", resourceCulture);
            }
        }
        
        public static string relanceMultipleTitle {
            get {
                return ResourceManager.GetString("relanceMultipleTitle", resourceCulture);
            }
        }
        
        public static string relaunch {
            get {
                return ResourceManager.GetString("relaunch", resourceCulture);
            }
        }
        
        public static string relogSubTitle {
            get {
                return ResourceManager.GetString("relogSubTitle", resourceCulture);
            }
        }
        
        public static string relogTitle {
            get {
                return ResourceManager.GetString("relogTitle", resourceCulture);
            }
        }
        
        public static string remainingDay {
            get {
                return ResourceManager.GetString("remainingDay", resourceCulture);
            }
        }
        
        public static string remainingDays {
            get {
                return ResourceManager.GetString("remainingDays", resourceCulture);
            }
        }
        
        public static string remainingHour {
            get {
                return ResourceManager.GetString("remainingHour", resourceCulture);
            }
        }
        
        public static string remainingHours {
            get {
                return ResourceManager.GetString("remainingHours", resourceCulture);
            }
        }
        
        public static string rememberMe {
            get {
                return ResourceManager.GetString("rememberMe", resourceCulture);
            }
        }
        
        public static string removeFormMsg {
            get {
                return ResourceManager.GetString("removeFormMsg", resourceCulture);
            }
        }
        
        public static string removeReserveMsg {
            get {
                return ResourceManager.GetString("removeReserveMsg", resourceCulture);
            }
        }
        
        public static string removeReserveTitle {
            get {
                return ResourceManager.GetString("removeReserveTitle", resourceCulture);
            }
        }
        
        public static string rename {
            get {
                return ResourceManager.GetString("rename", resourceCulture);
            }
        }
        
        public static string reset {
            get {
                return ResourceManager.GetString("reset", resourceCulture);
            }
        }
        
        public static string resourceError {
            get {
                return ResourceManager.GetString("resourceError", resourceCulture);
            }
        }
        
        public static string resourceNavFailed {
            get {
                return ResourceManager.GetString("resourceNavFailed", resourceCulture);
            }
        }
        
        public static string resourceRecoveryCancelled {
            get {
                return ResourceManager.GetString("resourceRecoveryCancelled", resourceCulture);
            }
        }
        
        public static string restartDownload {
            get {
                return ResourceManager.GetString("restartDownload", resourceCulture);
            }
        }
        
        public static string retry {
            get {
                return ResourceManager.GetString("retry", resourceCulture);
            }
        }
        
        public static string rotate {
            get {
                return ResourceManager.GetString("rotate", resourceCulture);
            }
        }
        
        public static string save {
            get {
                return ResourceManager.GetString("save", resourceCulture);
            }
        }
        
        public static string saveAction {
            get {
                return ResourceManager.GetString("saveAction", resourceCulture);
            }
        }
        
        public static string scanQRCode {
            get {
                return ResourceManager.GetString("scanQRCode", resourceCulture);
            }
        }
        
        public static string search {
            get {
                return ResourceManager.GetString("search", resourceCulture);
            }
        }
        
        public static string select {
            get {
                return ResourceManager.GetString("select", resourceCulture);
            }
        }
        
        public static string selectAll {
            get {
                return ResourceManager.GetString("selectAll", resourceCulture);
            }
        }
        
        public static string selectApp {
            get {
                return ResourceManager.GetString("selectApp", resourceCulture);
            }
        }
        
        public static string selectDate {
            get {
                return ResourceManager.GetString("selectDate", resourceCulture);
            }
        }
        
        public static string selectedElement {
            get {
                return ResourceManager.GetString("selectedElement", resourceCulture);
            }
        }
        
        public static string selectedElements {
            get {
                return ResourceManager.GetString("selectedElements", resourceCulture);
            }
        }
        
        public static string selectFile {
            get {
                return ResourceManager.GetString("selectFile", resourceCulture);
            }
        }
        
        public static string selectModule {
            get {
                return ResourceManager.GetString("selectModule", resourceCulture);
            }
        }
        
        public static string selectModuleSubtitle {
            get {
                return ResourceManager.GetString("selectModuleSubtitle", resourceCulture);
            }
        }
        
        public static string selectPicture {
            get {
                return ResourceManager.GetString("selectPicture", resourceCulture);
            }
        }
        
        public static string send {
            get {
                return ResourceManager.GetString("send", resourceCulture);
            }
        }
        
        public static string sendByEmail {
            get {
                return ResourceManager.GetString("sendByEmail", resourceCulture);
            }
        }
        
        public static string sendMail {
            get {
                return ResourceManager.GetString("sendMail", resourceCulture);
            }
        }
        
        public static string sendRelanceHistory {
            get {
                return ResourceManager.GetString("sendRelanceHistory", resourceCulture);
            }
        }
        
        public static string serverConnectionError {
            get {
                return ResourceManager.GetString("serverConnectionError", resourceCulture);
            }
        }
        
        public static string serverError {
            get {
                return ResourceManager.GetString("serverError", resourceCulture);
            }
        }
        
        public static string serverStateCheckError {
            get {
                return ResourceManager.GetString("serverStateCheckError", resourceCulture);
            }
        }
        
        public static string serviceAccessConnection {
            get {
                return ResourceManager.GetString("serviceAccessConnection", resourceCulture);
            }
        }
        
        public static string settings {
            get {
                return ResourceManager.GetString("settings", resourceCulture);
            }
        }
        
        public static string sign {
            get {
                return ResourceManager.GetString("sign", resourceCulture);
            }
        }
        
        public static string siteHomeTitle {
            get {
                return ResourceManager.GetString("siteHomeTitle", resourceCulture);
            }
        }
        
        public static string siteHomeTitleSubcontractor {
            get {
                return ResourceManager.GetString("siteHomeTitleSubcontractor", resourceCulture);
            }
        }
        
        public static string sortBy {
            get {
                return ResourceManager.GetString("sortBy", resourceCulture);
            }
        }
        
        public static string spaceChangeNeedSynchronizationConfirm {
            get {
                return ResourceManager.GetString("spaceChangeNeedSynchronizationConfirm", resourceCulture);
            }
        }
        
        public static string squareFoot {
            get {
                return ResourceManager.GetString("squareFoot", resourceCulture);
            }
        }
        
        public static string squareFootSymbol {
            get {
                return ResourceManager.GetString("squareFootSymbol", resourceCulture);
            }
        }
        
        public static string squareMeter {
            get {
                return ResourceManager.GetString("squareMeter", resourceCulture);
            }
        }
        
        public static string squareMeterSymbol {
            get {
                return ResourceManager.GetString("squareMeterSymbol", resourceCulture);
            }
        }
        
        public static string sslError {
            get {
                return ResourceManager.GetString("sslError", resourceCulture);
            }
        }
        
        public static string stateChangedHistory {
            get {
                return ResourceManager.GetString("stateChangedHistory", resourceCulture);
            }
        }
        
        public static string stop {
            get {
                return ResourceManager.GetString("stop", resourceCulture);
            }
        }
        
        public static string subcontractorSynchronizeQuery {
            get {
                return ResourceManager.GetString("subcontractorSynchronizeQuery", resourceCulture);
            }
        }
        
        public static string subcontractorSynchroSuggestion {
            get {
                return ResourceManager.GetString("subcontractorSynchroSuggestion", resourceCulture);
            }
        }
        
        public static string subtitleExtractPlan {
            get {
                return ResourceManager.GetString("subtitleExtractPlan", resourceCulture);
            }
        }
        
        public static string subtitlePlaceDefect {
            get {
                return ResourceManager.GetString("subtitlePlaceDefect", resourceCulture);
            }
        }
        
        public static string suggestions {
            get {
                return ResourceManager.GetString("suggestions", resourceCulture);
            }
        }
        
        public static string syncError {
            get {
                return ResourceManager.GetString("syncError", resourceCulture);
            }
        }
        
        public static string syncErrorTitle {
            get {
                return ResourceManager.GetString("syncErrorTitle", resourceCulture);
            }
        }
        
        public static string synchroConfirmationCreated {
            get {
                return ResourceManager.GetString("synchroConfirmationCreated", resourceCulture);
            }
        }
        
        public static string synchroConfirmationDeleted {
            get {
                return ResourceManager.GetString("synchroConfirmationDeleted", resourceCulture);
            }
        }
        
        public static string synchroConfirmationDialogTitle {
            get {
                return ResourceManager.GetString("synchroConfirmationDialogTitle", resourceCulture);
            }
        }
        
        public static string synchroConfirmationModified {
            get {
                return ResourceManager.GetString("synchroConfirmationModified", resourceCulture);
            }
        }
        
        public static string synchroNewTryPreparing {
            get {
                return ResourceManager.GetString("synchroNewTryPreparing", resourceCulture);
            }
        }
        
        public static string synchronization {
            get {
                return ResourceManager.GetString("synchronization", resourceCulture);
            }
        }
        
        public static string synchronize {
            get {
                return ResourceManager.GetString("synchronize", resourceCulture);
            }
        }
        
        public static string synchronizeToGetData {
            get {
                return ResourceManager.GetString("synchronizeToGetData", resourceCulture);
            }
        }
        
        public static string synchroReportError {
            get {
                return ResourceManager.GetString("synchroReportError", resourceCulture);
            }
        }
        
        public static string synchroReportErrorPlur {
            get {
                return ResourceManager.GetString("synchroReportErrorPlur", resourceCulture);
            }
        }
        
        public static string synchroReportNoError {
            get {
                return ResourceManager.GetString("synchroReportNoError", resourceCulture);
            }
        }
        
        public static string synchroReportSuccessPlur {
            get {
                return ResourceManager.GetString("synchroReportSuccessPlur", resourceCulture);
            }
        }
        
        public static string synchroReportSuccessSing {
            get {
                return ResourceManager.GetString("synchroReportSuccessSing", resourceCulture);
            }
        }
        
        public static string synchroReportTitle {
            get {
                return ResourceManager.GetString("synchroReportTitle", resourceCulture);
            }
        }
        
        public static string synchroStoping {
            get {
                return ResourceManager.GetString("synchroStoping", resourceCulture);
            }
        }
        
        public static string synchroTitleError {
            get {
                return ResourceManager.GetString("synchroTitleError", resourceCulture);
            }
        }
        
        public static string synchroTitleGlobalData {
            get {
                return ResourceManager.GetString("synchroTitleGlobalData", resourceCulture);
            }
        }
        
        public static string synchroTitleSynchronized {
            get {
                return ResourceManager.GetString("synchroTitleSynchronized", resourceCulture);
            }
        }
        
        public static string synchroTryCount {
            get {
                return ResourceManager.GetString("synchroTryCount", resourceCulture);
            }
        }
        
        public static string syncVersionMalformed {
            get {
                return ResourceManager.GetString("syncVersionMalformed", resourceCulture);
            }
        }
        
        public static string syncVersionTooOld {
            get {
                return ResourceManager.GetString("syncVersionTooOld", resourceCulture);
            }
        }
        
        public static string syncVersionTooRecent {
            get {
                return ResourceManager.GetString("syncVersionTooRecent", resourceCulture);
            }
        }
        
        public static string tabNeedSynchro {
            get {
                return ResourceManager.GetString("tabNeedSynchro", resourceCulture);
            }
        }
        
        public static string tacheEntrepriseChangeImpossible {
            get {
                return ResourceManager.GetString("tacheEntrepriseChangeImpossible", resourceCulture);
            }
        }
        
        public static string template {
            get {
                return ResourceManager.GetString("template", resourceCulture);
            }
        }
        
        public static string tempMin {
            get {
                return ResourceManager.GetString("tempMin", resourceCulture);
            }
        }
        
        public static string textPlaceholder {
            get {
                return ResourceManager.GetString("textPlaceholder", resourceCulture);
            }
        }
        
        public static string thickness {
            get {
                return ResourceManager.GetString("thickness", resourceCulture);
            }
        }
        
        public static string timestamp {
            get {
                return ResourceManager.GetString("timestamp", resourceCulture);
            }
        }
        
        public static string to {
            get {
                return ResourceManager.GetString("to", resourceCulture);
            }
        }
        
        public static string today {
            get {
                return ResourceManager.GetString("today", resourceCulture);
            }
        }
        
        public static string trackingMoreInfo {
            get {
                return ResourceManager.GetString("trackingMoreInfo", resourceCulture);
            }
        }
        
        public static string trackingSubtitle {
            get {
                return ResourceManager.GetString("trackingSubtitle", resourceCulture);
            }
        }
        
        public static string trackingTitle {
            get {
                return ResourceManager.GetString("trackingTitle", resourceCulture);
            }
        }
        
        public static string triesRemaining {
            get {
                return ResourceManager.GetString("triesRemaining", resourceCulture);
            }
        }
        
        public static string unauthorizedUserType {
            get {
                return ResourceManager.GetString("unauthorizedUserType", resourceCulture);
            }
        }
        
        public static string unknownAuthError {
            get {
                return ResourceManager.GetString("unknownAuthError", resourceCulture);
            }
        }
        
        public static string unknownError {
            get {
                return ResourceManager.GetString("unknownError", resourceCulture);
            }
        }
        
        public static string unknownRequestError {
            get {
                return ResourceManager.GetString("unknownRequestError", resourceCulture);
            }
        }
        
        public static string unknownRequestErrors {
            get {
                return ResourceManager.GetString("unknownRequestErrors", resourceCulture);
            }
        }
        
        public static string unknownSite {
            get {
                return ResourceManager.GetString("unknownSite", resourceCulture);
            }
        }
        
        public static string updateAppButton {
            get {
                return ResourceManager.GetString("updateAppButton", resourceCulture);
            }
        }
        
        public static string updateDataImpossible {
            get {
                return ResourceManager.GetString("updateDataImpossible", resourceCulture);
            }
        }
        
        public static string uriMalformedError {
            get {
                return ResourceManager.GetString("uriMalformedError", resourceCulture);
            }
        }
        
        public static string userAccountNotFullySetUp {
            get {
                return ResourceManager.GetString("userAccountNotFullySetUp", resourceCulture);
            }
        }
        
        public static string userAccountTemporarilyDisabled {
            get {
                return ResourceManager.GetString("userAccountTemporarilyDisabled", resourceCulture);
            }
        }
        
        public static string userEditionBadLogin {
            get {
                return ResourceManager.GetString("userEditionBadLogin", resourceCulture);
            }
        }
        
        public static string userEditionNoConnection {
            get {
                return ResourceManager.GetString("userEditionNoConnection", resourceCulture);
            }
        }
        
        public static string username {
            get {
                return ResourceManager.GetString("username", resourceCulture);
            }
        }
        
        public static string validate {
            get {
                return ResourceManager.GetString("validate", resourceCulture);
            }
        }
        
        public static string verifyConnectionRetry {
            get {
                return ResourceManager.GetString("verifyConnectionRetry", resourceCulture);
            }
        }
        
        public static string version {
            get {
                return ResourceManager.GetString("version", resourceCulture);
            }
        }
        
        public static string waitForInternetConnection {
            get {
                return ResourceManager.GetString("waitForInternetConnection", resourceCulture);
            }
        }
        
        public static string wantToSynchroText {
            get {
                return ResourceManager.GetString("wantToSynchroText", resourceCulture);
            }
        }
        
        public static string wantToSynchroTitle {
            get {
                return ResourceManager.GetString("wantToSynchroTitle", resourceCulture);
            }
        }
        
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
        
        public static string wasPending {
            get {
                return ResourceManager.GetString("wasPending", resourceCulture);
            }
        }
        
        public static string webinars {
            get {
                return ResourceManager.GetString("webinars", resourceCulture);
            }
        }
        
        public static string week {
            get {
                return ResourceManager.GetString("week", resourceCulture);
            }
        }
        
        public static string wrongPW {
            get {
                return ResourceManager.GetString("wrongPW", resourceCulture);
            }
        }
        
        public static string wsError {
            get {
                return ResourceManager.GetString("wsError", resourceCulture);
            }
        }
        
        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
    }
}
