/*
 * View model for one audit element. PositionX, PositionY and IsOutOfPlan write straight to Model
 * and raise change notifications. StatusColor comes from the element's color status, and Shape
 * comes from the loaded form template. LoadVMAsync fetches the template by the element's
 * AuditFormTemplateId and then refreshes the color. Shape and GetAuditFormTemplate depend on that
 * load. RefreshAsync reloads and then raises ItemRefreshed with null event args.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Controls.DataList;
using BatMobile.Site.Audit.FormTemplates;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public class AuditElementItemViewModel : AuditElementViewModelBase, IItemRefreshable
    {
        protected Color _statusColor;

        protected AuditFormTemplate _formTemplate;

        public double PositionX
        {
            get => Model.PositionX;
            set
            {
                Model.PositionX = value;
                OnPropertyChanged();
            }
        }

        public double PositionY
        {
            get => Model.PositionY;
            set
            {
                Model.PositionY = value;
                OnPropertyChanged();
            }
        }

        public Color StatusColor
        {
            get => _statusColor;
            set
            {
                _statusColor = value;
                OnPropertyChanged();
                // StatusBrush is derived from StatusColor, so bindings to it are told to update as
                // well.
                OnPropertyChanged(nameof(StatusBrush));
            }
        }

        /// <summary>
        /// Each read creates a new brush from the current color.
        /// </summary>
        public Brush StatusBrush => new SolidColorBrush(StatusColor);

        /// <summary>
        /// Reads the template loaded by LoadVMAsync; before that load, _formTemplate has not been
        /// assigned.
        /// </summary>
        public AuditShape Shape => _formTemplate.AuditShape;

        public string TypeIcon => Model.GetFormTypeFromElement().TypeToIcon();

        public bool IsOutOfPlan
        {
            get
            {
                return Model.IsOutOfPlan;
            }
            set
            {
                Model.IsOutOfPlan = value;
                OnPropertyChanged();
            }
        }

        public AuditElementItemViewModel(AuditElementBase element) : base(element)
        {
        }

        protected async Task RefreshStatusColorAsync()
        {
            // The default color applies when the element has no color status.
            var color = Color.FromHex(ColorStatus.DefaultColor);

            ColorStatus colorStatus = await Model.GetColorStatusAsync();
            if (colorStatus != null)
                color = Color.FromHex(colorStatus.Color).MultiplyAlpha(colorStatus.Opacity);

            StatusColor = color;
        }

        public override async Task LoadVMAsync()
        {
            _formTemplate = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(Model.AuditFormTemplateId);
            await RefreshStatusColorAsync();
            // Shape depends on the template just loaded, so bindings are notified after the load.
            OnPropertyChanged(nameof(Shape));
        }

        public AuditFormTemplate GetAuditFormTemplate() => _formTemplate;
        public async Task RefreshAsync()
        {
            await LoadVMAsync();
            ItemRefreshed?.Invoke(this, null);
        }

        public event EventHandler ItemRefreshed;
    }
}
