/*
 * Builds the four built-in application profiles (project manager, subcontractor, editor and
 * reader) as ApplicationProfil objects, each with a fixed set of rights and a title.
 * GetDefaultProfil does all the building: it picks the right list and title by id, and
 * DefaultProfils runs it over DefaultProfilIds. A title comes from Wording.Business unless
 * SetDefaultProfilName has stored a non-blank name on the same instance. The subcontractor profile
 * has no settable name. GetRoleFromObsoleteRole maps an old role value to one of these ids, but it
 * loads the profile through the referential instead of building it here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models.Affectations;
using Humanizer;
using Newtonsoft.Json;

namespace BatMobile.SkeletonImpl.Users
{
    public class DefaultApplicationProfils
    {
        private static DefaultApplicationProfils _instance;
        private static object _instanceLock = new object();

        /// <summary>
        /// Shared instance, created the first time it is read. The constructor is also public, and
        /// custom names live on each instance, so a name set through Instance only shows in
        /// profiles built from Instance.
        /// </summary>
        public static DefaultApplicationProfils Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DefaultApplicationProfils();
                }

                return _instance;
            }
        }


        /// <summary>
        /// Profile ids. DefaultProfilIds lists these four, and GetDefaultProfil and
        /// GetRoleFromObsoleteRole choose among them by exact string comparison.
        /// </summary>
        public static readonly string ProjectManagerDefaultProfilId = "ApplicationProfil_projectManagerDefaultProfil";
        public static readonly string EditorDefaultProfilId = "ApplicationProfil_editorDefaultProfil";
        public static readonly string ReaderDefaultProfilId = "ApplicationProfil_readerDefaultProfil";
        public static readonly string SubcontractorDefaultProfilId = "ApplicationProfil_subcontractorDefaultProfil";
        /// <summary>
        /// Custom titles stored by SetDefaultProfilName. A null or blank value makes
        /// GetDefaultProfil use the Wording.Business text. The subcontractor profile has no such
        /// property.
        /// </summary>
        protected string ProjectManagerName { get; set; }
        protected string EditorDefaultName { get; set; }
        protected string ReaderDefaultName { get; set; }

        protected IEnumerable<ApplicationRights> ProjectManagerRights
        {
            get
            {
                // Takes every value of the ApplicationRights enum, so a right added to the enum is
                // granted to the project manager with no change here.
                return new List<ApplicationRights>(((ApplicationRights[]) Enum.GetValues(typeof(ApplicationRights)))
                            .OfType<ApplicationRights>().ToList());
            }
        }

        protected IEnumerable<ApplicationRights> _editorRights
        {
            get
            {
                // A new list is built on each read, so callers may change it. The editor gets
                // access, write and workflow rights on most modules, but not GED_write,
                // CR_editMode or Audit_composition, which PermissionsController checks; among
                // these defaults only the project manager carries those three.
                return new List<ApplicationRights>()
                {
                    ApplicationRights.OPR_access,
                    ApplicationRights.OPR_write,
                    ApplicationRights.OPR_correction,
                    ApplicationRights.OPR_validation,
                    ApplicationRights.OPR_abort,
                    ApplicationRights.OPR_pending,
                    ApplicationRights.OPR_remove,

                    ApplicationRights.OBVOBEX_access,
                    ApplicationRights.OBVOBEX_contacts_access,
                    ApplicationRights.OBVOBEX_payment_access,
                    ApplicationRights.OBVOBEX_defect_access,
                    ApplicationRights.OBVOBEX_write,
                    ApplicationRights.OBVOBEX_contacts_write,
                    ApplicationRights.OBVOBEX_payment_write,
                    ApplicationRights.OBVOBEX_defect_write,
                    ApplicationRights.OBVOBEX_correction,
                    ApplicationRights.OBVOBEX_validation,
                    ApplicationRights.OBVOBEX_abort,
                    ApplicationRights.OBVOBEX_pending,
                    ApplicationRights.OBVOBEX_defect_remove,

                    ApplicationRights.CR_access,
                    ApplicationRights.CR_write,
                    ApplicationRights.CR_validation,

                    ApplicationRights.Bilan_access,
                    ApplicationRights.Bilan_write,

                    ApplicationRights.GED_access,
                    ApplicationRights.Decoupage_access,
                    ApplicationRights.Montage_access,
                    ApplicationRights.Montage_write,
                    ApplicationRights.GDC_access,
                    ApplicationRights.GDC_write,
                    ApplicationRights.GDC_correction,
                    ApplicationRights.GDC_validation,
                    ApplicationRights.GDC_abort,
                    ApplicationRights.GDC_pending,
                    ApplicationRights.GDC_remove,
                    ApplicationRights.BIM_access,
                    ApplicationRights.BIM_write,

                    ApplicationRights.Audit_access,
                    ApplicationRights.Audit_write,
                };
            }
        }
              
      protected IEnumerable<ApplicationRights> _readerRights
        {
            get
            {
                // The reader gets only the access rights of the editor's modules, with no write or
                // workflow rights.
                return new List<ApplicationRights>()
                {
                    ApplicationRights.OPR_access,

                    ApplicationRights.OBVOBEX_access,
                    ApplicationRights.OBVOBEX_contacts_access,
                    ApplicationRights.OBVOBEX_payment_access,
                    ApplicationRights.OBVOBEX_defect_access,

                    ApplicationRights.CR_access,

                    ApplicationRights.Bilan_access,

                    ApplicationRights.GED_access,
                    ApplicationRights.Decoupage_access,
                    ApplicationRights.Montage_access,
                    ApplicationRights.GDC_access,
                    ApplicationRights.BIM_access,

                    ApplicationRights.Audit_access,
                };
            }
        }

        protected IEnumerable<ApplicationRights> _subcontractorRights
        {
            get
            {
                // The subcontractor default profile grants no rights.
                return new List<ApplicationRights>();
            }
        }

        /// <summary>
        /// The order of this list sets the order of DefaultProfils, and a new list is returned on
        /// each read.
        /// </summary>
        public IEnumerable<string> DefaultProfilIds => new List<string>()
        {
            ProjectManagerDefaultProfilId,
            SubcontractorDefaultProfilId,
            EditorDefaultProfilId,
            ReaderDefaultProfilId
        };

        /// <summary>
        /// Newtonsoft leaves this member out when serializing. Select is deferred, so each
        /// enumeration calls GetDefaultProfil again and yields new objects that show the current
        /// names.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ApplicationProfil> DefaultProfils => DefaultProfilIds.Select(id => GetDefaultProfil(id));

        public DefaultApplicationProfils()
        {
        }

        /// <summary>
        /// Returns true only when a name was stored. Null, empty and unknown ids return false.
        /// SubcontractorDefaultProfilId passes the first check but matches no branch, so it also
        /// reaches the final return false. A null or blank name is accepted and brings back the
        /// default title.
        /// </summary>
        public bool SetDefaultProfilName(string id, string name)
        {
            if(string.IsNullOrEmpty(id) || !DefaultProfilIds.Contains(id))
            {
                return false;
            }
            else if (string.Equals(id, ProjectManagerDefaultProfilId))
            {
                ProjectManagerName = name;
                return true;
            }
            else if (string.Equals(id, EditorDefaultProfilId))
            {
                EditorDefaultName = name;
                return true;
            }
            else if (string.Equals(id, ReaderDefaultProfilId))
            {
                ReaderDefaultName = name;
                return true;
            }


            return false;
        }

        /// <summary>
        /// Never rejects an id. A null, empty or unknown id is replaced by the project-manager id
        /// before building, so GetDefaultProfil("x") returns the profile holding every right.
        /// </summary>
        public ApplicationProfil GetDefaultProfil(string id)
        {
            // These starting values are always replaced, because after the fallback every id
            // matches one of the branches below.
            var rights = new List<ApplicationRights>();
            var title = string.Empty;
            if (string.IsNullOrEmpty(id) || !DefaultProfilIds.Contains(id))
            {
                id = ProjectManagerDefaultProfilId;
            }

            var role = new ApplicationProfil(id);

            if (string.Equals(id, ProjectManagerDefaultProfilId))
            {
                rights = ProjectManagerRights.ToList();
                // A name of only whitespace counts as unset: "  " gives
                // Wording.Business.projectManager.
                title = string.IsNullOrWhiteSpace(ProjectManagerName) ? Wording.Business.projectManager : ProjectManagerName;
            }
            else if (string.Equals(id, SubcontractorDefaultProfilId))
            {
                rights = _subcontractorRights.ToList();
                // This title is fixed and can't be changed through SetDefaultProfilName.
                title = Wording.Business.subcontractor;
            }
            else if (string.Equals(id, EditorDefaultProfilId))
            {
                rights = _editorRights.ToList();
                title = string.IsNullOrWhiteSpace(EditorDefaultName) ? Wording.Business.editor : EditorDefaultName;
            }
            else if (string.Equals(id, ReaderDefaultProfilId))
            {
                rights = _readerRights.ToList();
                title = string.IsNullOrWhiteSpace(ReaderDefaultName) ? Wording.Business.reader : ReaderDefaultName;
            }

            role.Rights.AddRange(rights);
            role.Title = title;

            return role;
        }

        /// <summary>
        /// Maps an old role onto a default id. PROGRAM_MANAGER shares the project-manager id, and
        /// READER or any unlisted value gets the reader id. The profile then comes from
        /// ReferentielHelper's profile store rather than from GetDefaultProfil, so its rights are
        /// whatever that store holds for the id.
        /// </summary>
        public async Task<ApplicationProfil> GetRoleFromObsoleteRole(BatMobile.Skeleton.Users.ObsoleteApplicationRoles obsRole)
        {
            var id = string.Empty;

            switch (obsRole)
            {
                case BatMobile.Skeleton.Users.ObsoleteApplicationRoles.PROJECT_MANAGER:
                case BatMobile.Skeleton.Users.ObsoleteApplicationRoles.PROGRAM_MANAGER:
                    id = ProjectManagerDefaultProfilId;
                    break;
                case BatMobile.Skeleton.Users.ObsoleteApplicationRoles.SUBCONTRACTOR:
                    id = SubcontractorDefaultProfilId;
                    break;
                case BatMobile.Skeleton.Users.ObsoleteApplicationRoles.EDITOR:
                    id = EditorDefaultProfilId;
                    break;
                case BatMobile.Skeleton.Users.ObsoleteApplicationRoles.READER:
                default:
                    id = ReaderDefaultProfilId;
                    break;
            }

            return await ReferentielHelper.Instance.Profils.GetProfilAsync(id);
        }
    }
}
