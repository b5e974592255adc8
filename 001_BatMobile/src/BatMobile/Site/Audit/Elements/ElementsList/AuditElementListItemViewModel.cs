/*
 * Builds, for one audit element in a list, two dictionaries keyed by column id: the text to
 * display and the value to sort by. LoadVMAsync runs the base load first, because that sets
 * _formTemplate, which LoadValuesAsync then reads for the enabled fields, the template name and
 * the group tree. Keys come from each enabled field's id plus a fixed set of "AuditListColumn_"
 * keys. Dictionary.Add throws if a field id equals one of those fixed keys.
 */
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Skeleton.Users;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    public class AuditElementListItemViewModel : AuditElementItemViewModel
    {
        public Dictionary<string, string> ValuesToString { get; set; }

        public Dictionary<string, object> ValuesToSort { get; set; }

        public AuditElementListItemViewModel(AuditElementBase element) : base(element)
        {
            ValuesToString = new Dictionary<string, string>();
            ValuesToSort = new Dictionary<string, object>();
        }

        protected async Task LoadValuesAsync()
        {
            // Clearing first lets a reload rebuild the dictionaries; without it, the second Add of
            // each key would throw.
            ValuesToString.Clear();
            ValuesToSort.Clear();

            foreach (IField field in _formTemplate.EnabledFields)
            {
                var valueHelper = ValueHelperFactory.GetHelper(field);
                ValuesToString.Add(field.Id, valueHelper.ValueToString(Model as IFormValues));
                ValuesToSort.Add(field.Id, valueHelper.ValueToSort(Model as IFormValues));
            }

            ValuesToString.Add("AuditListColumn_Number", NumberPresentation);
            ValuesToSort.Add("AuditListColumn_Number", Model.Number);

            // An element with no color status gets an empty label, so the State column always has
            // an entry.
            var stateName = (await Model.GetColorStatusAsync())?.Label ?? string.Empty;
            ValuesToString.Add("AuditListColumn_State", stateName);
            ValuesToSort.Add("AuditListColumn_State", stateName);

            var templateName = _formTemplate.GetName();
            ValuesToString.Add("AuditListColumn_AuditForm", templateName);
            ValuesToSort.Add("AuditListColumn_AuditForm", templateName);

            var formType = Model.GetFormTypeFromElement().TypeToString();
            ValuesToString.Add("AuditListColumn_Type", formType);
            ValuesToSort.Add("AuditListColumn_Type", formType);

            var parentName = (await Model.GetParentPlanAsync())?.Label ?? string.Empty;
            ValuesToString.Add("AuditListColumn_Plan", parentName);
            ValuesToSort.Add("AuditListColumn_Plan", parentName);

            var nodesList = await AuditCompositionServices.GetTemplateTreeAsync(_formTemplate);
            var groupsName = AuditElementsListFiltersService.GetGroupsName(nodesList);
            ValuesToString.Add("AuditListColumn_Group", groupsName);
            ValuesToSort.Add("AuditListColumn_Group", groupsName);

            // Display uses the culture's short date, but sorting uses zero-padded year, month and
            // day, so comparing the strings orders them by date.
            ValuesToString.Add("AuditListColumn_CreationDate", Model.CreationDate.ToString("d"));
            ValuesToSort.Add("AuditListColumn_CreationDate", Model.CreationDate.ToString("yyyyMMdd"));

            // IssuerName is used as the user key. If no user is found, the raw key is shown and
            // sorted on. Otherwise the full name is shown and the sort key is last name followed
            // directly by first name.
            var user = await UsersAccessor.GetUserByKeyAsync(Model.IssuerName);
            ValuesToString.Add("AuditListColumn_IssuerName", user?.GetUserFullName() ?? Model.IssuerName);
            ValuesToSort.Add("AuditListColumn_IssuerName", user != null ? (user.LastName + user.FirstName) : Model.IssuerName);
        }

        public override async Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            await LoadValuesAsync();
        }
    }
}
