/*
 * Gathers the relative path segments of the web-service API and the helpers that build
 * query-parameter lists for it. Segments are joined either by plain string concatenation in const
 * fields or by UrlBuilder.Combine in static readonly fields, because a const cannot hold a method
 * call's result. The results are passed as the service argument and query list to
 * WebServicesClient, whose BuildUrl resolves them against a client configuration.
 */
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.CouchDB.Connection
{
    internal static class WSConsts
    {
        /// <summary>
        /// Leading and trailing slashes differ from one constant to the next, so a constant joined
        /// to another by + must already end with a slash when the next piece starts without one.
        /// </summary>
        public const string REFERENTIEL = "/referentielservices/";
        public const string VERSION125 = "/1.25/";
        public const string SITE_SERVICES = "/chantierservices/";
        public const string MARKETING = "/marketingservices/";
        public const string OBVOBEX_SERVICES = "/gpaservices/";

        public const string META = "/meta";
        public const string EXPORT = "/exportservices/";
        public const string DATABASE_SERVICES = "/databaseservices";
        public const string SITEGROUPS_SERVICES = "sitegroupservices";
        public const string LICENSES_MICROSERVICES = "microservice-licenses";
        public const string ANCESTOR_SERVICES = "ancestorservices";
        public const string ATTACHMENT = "attachment";
        public const string CREATE = "create";
        public const string UPDATE = "update";
        public const string UPDATE_MANY = "updatemany";
        public const string PICTURE = "picture";
        public const string PICTURES = "pictures";
        public const string PHOTO = "photo";
        public const string STANDARD = "standard";
        public const string INFOS = "infos";
        public const string PUBLIC = "public";
        public const string ALL = "all";
        public const string ADD = "add";
        public const string REMOVE = "remove";
        public const string METADATA = "metadata";
        public const string CONTACT = "contact";
        public const string ARCHIVE = "archive";
        public const string ARCHIVED = "archived";
        public const string MODULE = "module";
        public const string USERS = "users";
        public const string IMAGE = "image";
        public const string NEW = "new";

        public const string NC = "/nonconformites/";
        /// <summary>
        /// Concatenation gives "/nonconformites/gdc/", with a single slash between the parts
        /// because NC ends with one.
        /// </summary>
        public const string NC_GDC = NC + "gdc/";
        public const string BIENS = "/biens/";
        public const string GRILLESC = "/grilleschantier/";
        public const string PIECESC = "/pieceschantier/";
        public const string POIS = "/pois/";
        public const string GEDS = "/geds";
        public const string GED = "ged";
        public const string COMMENTS = "/comments";
        public const string APPOINTMENTS = "/appointments";
        public const string POINT_CONTROLES = "/pointcontroles/";
        public const string LICENCES = "/licences/";
        public const string AUTHENTICATION = "/authentication/";
        public const string SUBCONTRACTOR = "/subcontractor";
        public const string CLIENT = "/client/";
        public const string PLANS = "/plans/";
        public const string RESERVES = "/reserves";
        public const string SITES = "/chantiers";
        public const string SITE = "site";
        public const string AFFECTATIONS = "affectations";
        public const string STRUCTURE = "/structure";
        public const string SPACES = "spaces";
        public const string V2 = "v2";
        public const string CREDENTIALS = "credentials";
        public const string ELEMENTS = "elements";
        public const string OBVOBEX = "obvobex";
        public const string OPR = "opr";
        public const string MINUTES = "minutes";
        public const string CONTACTS = "contacts";
        public const string REPORT_OPTIONS = "reportoptions";
        public const string SECTIONS = "sections";
        public const string CUSTOMIZATION = "customization";
        public const string SITE_MINUTES = "siteminutes";
        public const string MINUTE_TEMPLATES = "minutetemplates";
        public const string INVITATIONS = "invitations";
        public const string ZONES = "zones";
        public const string DOCUMENTS = "documents";
        public const string SIGNATURES = "signatures";

        /// <summary>
        /// Computed once, when the class is first used; the exact separators depend on how
        /// UrlBuilder.Combine joins the leading and trailing slashes of its three parts.
        /// </summary>
        public static readonly string REFERENTIEL_USERS_V2 = UrlBuilder.Combine( REFERENTIEL, USERS, V2 );

        public const string DIRECT_GRANT = "/direct-grant/";
        /// <summary>
        /// Concatenates to "/authentication/direct-grant", the base that the three OAuth2 paths
        /// below extend.
        /// </summary>
        public const string OAUTH2 = AUTHENTICATION + "direct-grant";

        public static readonly string OAUTH2_LOGIN = UrlBuilder.Combine( OAUTH2, "auth" );
        public static readonly string OAUTH2_REFRESH = UrlBuilder.Combine( OAUTH2, "refresh" );
        public static readonly string OAUTH2_EXCHANGE = UrlBuilder.Combine( OAUTH2, "exchange" );

        /// <summary>
        /// AUTHENTICATION and DIRECT_GRANT both carry a slash at the join, so the separators in the
        /// result depend on UrlBuilder.Combine.
        /// </summary>
        public static readonly string FORGET_PASSWORD = UrlBuilder.Combine( AUTHENTICATION, DIRECT_GRANT, "forget-password" );

        public const string AUDIT = "audit";
        public const string AUDIT_ELEMENTS = "/auditelements/";
        public const string FORMTEMPLATES = "formtemplates";
        public const string AUDIT_WEB_FORMS_DESIGNER = "audit-form-designer/audit-form-templates";

        /// <summary>
        /// Turns the params array into a list. A call with no arguments gives an empty list, which
        /// BuildUrl treats like a null one. Duplicate keys are kept here, but the later value wins
        /// once BuildUrl assigns them by key.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetQueryParams( params KeyValuePair<string, string>[] qps ) => qps.ToList();
        /// <summary>
        /// Pairs a key and value for GetQueryParams: GetQueryParams(GetQueryParam("a", "1"),
        /// GetQueryParam("b", "2")) gives a two-entry list.
        /// </summary>
        public static KeyValuePair<string, string> GetQueryParam( string key, string val ) => new KeyValuePair<string, string>( key, val );
    }
}
