/*
 * Holds the exportable columns of one audit form template and the columns the user has picked.
 * LoadVMAsync merges the built-in report columns available for the template's FormTemplate with
 * one column per enabled field. It then orders them by report column index and appends them to
 * ColumnOptions. Changes to SelectedColumnOptions raise the change notice for IsAnySelectedColumns
 * until Unload detaches that handler.
 */
using BatMobile;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.PCL.SDK.Observable;

using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.Audit.Elements.Export.Columns;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Audit.Elements.Export.Options
{
    public class AuditFormTemplateColumnsViewModel : ObservableObject
    {
        public AuditFormTemplate AuditFormTemplate { get; }

        public string Label
        {
            get => AuditFormTemplate.GetName();
        }

        /// <summary>
        /// Both collections have public setters. If SelectedColumnOptions is replaced, the new
        /// collection has no change handler and IsAnySelectedColumns stops being refreshed.
        /// </summary>
        public ObservableCollectionExtended<ColumnOptionViewModel> ColumnOptions { get; set; }

        public ObservableCollectionExtended<ColumnOptionViewModel> SelectedColumnOptions { get; set; }

        public bool IsAnySelectedColumns
        {
            get => SelectedColumnOptions.Any();
        }

        public AuditFormTemplateColumnsViewModel(AuditFormTemplate template)
        {
            AuditFormTemplate = template;
            ColumnOptions = new ObservableCollectionExtended<ColumnOptionViewModel>();
            SelectedColumnOptions = new ObservableCollectionExtended<ColumnOptionViewModel>();

            SelectedColumnOptions.CollectionChanged += SelectedColumnOptions_CollectionChanged;
        }

        private void SelectedColumnOptions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsAnySelectedColumns));
        }

        public async Task LoadVMAsync()
        {
            var fieldColumns = AuditFormTemplate.EnabledFields.Select(ef => new FieldColumnOptionViewModel(ef)).ToList();

            var columns = ColumnOptionExtensions.GetAvailableColumnOptions(AuditFormTemplate.FormTemplate).Select(co => co.ToViewModel()).ToList();

            // Field columns sort by their field Id's report index and built-in columns by their
            // tag's index. OrderBy is stable, so when two indices are equal, built-in columns stay
            // ahead of field columns.
            var fullColumns = columns
                .Concat(fieldColumns)
                .OrderBy(col => (col as FieldColumnOptionViewModel)?.Field.Id.GetReportColumnIndex() ?? col.ColumnOption.GetReportColumnTag().GetReportColumnIndex()).ToList();

            // AddRange appends, so a second LoadVMAsync call would add every column again.
            ColumnOptions.AddRange(fullColumns);
            OnPropertyChanged(nameof(IsAnySelectedColumns));
        }

        /// <summary>
        /// After this call, changes to the selection no longer raise IsAnySelectedColumns.
        /// </summary>
        public void Unload()
        {
            SelectedColumnOptions.CollectionChanged -= SelectedColumnOptions_CollectionChanged;
        }
    }
}
