/*
 * Loads one audit element's form template and turns each enabled field into a label and formatted
 * value, published through FieldsInfos, plus the template name and an optional title. LoadVMAsync
 * runs the base load, then LoadFieldsInfosAsync, then fetches the template again for the name and
 * title; all values are formatted from Model. Property setters raise change notifications so bound
 * views refresh.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Reserve.Forms;
using SolbeRia.PCL.SDK.Observable;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.Copy
{
    public class AuditElementItemInfosViewModel : AuditElementItemViewModel
    {
        private string _intitule;
        private string _auditFormTemplateName;
        /// <summary>
        /// Created once in the constructor and refilled in place on each load, so bindings to this
        /// instance stay valid.
        /// </summary>
        public ObservableCollectionExtended<FieldInfo> FieldsInfos { get; set; }

        public string Intitule
        {
            get => _intitule;
            set
            {
                _intitule = value;
                OnPropertyChanged(nameof(Intitule));
            }
        }

        public string AuditFormTemplateName
        {
            get => _auditFormTemplateName;
            set
            {
                _auditFormTemplateName = value;
                OnPropertyChanged(nameof(AuditFormTemplateName));
            }
        }

        public AuditElementItemInfosViewModel(AuditElementBase element) : base(element)
        {
            FieldsInfos = new ObservableCollectionExtended<FieldInfo>();
        }

        /// <summary>
        /// The whole list is built before the collection is touched, then cleared and refilled, so
        /// a reload replaces the entries instead of appending duplicates.
        /// </summary>
        protected async Task LoadFieldsInfosAsync()
        {
            var formTemplate = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(Model.AuditFormTemplateId);
            var taches = formTemplate.EnabledFields.Select(field =>
            {
                var helper = ValueHelperFactory.GetHelper(field);
                return new FieldInfo(helper.GetLabel(), helper.ValueToString(Model));
            }).ToList();
            FieldsInfos.Clear();
            FieldsInfos.AddRange(taches);
        }

        public async override Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            await LoadFieldsInfosAsync();
            var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(Model.AuditFormTemplateId);
            AuditFormTemplateName = template.GetName();

            // Only an enabled field whose Id equals this literal supplies the title; without one,
            // Intitule keeps its earlier value, null on a first load.
            var intituleField = template.EnabledFields.FirstOrDefault(f => f.Id == "IntituleFieldId");
            if (intituleField != null)
            {
                Intitule = ValueHelperFactory.GetHelper(intituleField).ValueToString(Model);
            }
        }

    }
    public struct FieldInfo
    {
        public FieldInfo(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; set; }
        public string Value { get; set; }
    }

}
