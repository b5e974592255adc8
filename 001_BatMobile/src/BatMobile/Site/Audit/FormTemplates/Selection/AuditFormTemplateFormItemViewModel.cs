/*
 * View model for one selectable form in the template picker tree. It exposes the template's id,
 * name, group and status color, and raises IsCheckedChanged whenever IsSelected really changes so
 * a parent group can recompute its checked state.
 */
using BatMobile.FormTemplates.Audit;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.FormTemplates.Selection
{
    public class AuditFormTemplateFormItemViewModel : AuditFormTemplateItemViewModelBase
    {
        private bool _isSelected;
        #region Champs

        protected AuditFormTemplate _formTemplate;
        protected bool _groupNotExisting;
        #endregion


        #region Events
        public event EventHandler IsCheckedChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Id du formulaire.
        /// </summary>
        public override string Id => _formTemplate.Id;

        public string GroupId => _formTemplate.FormGroupId;

        public override string LabelToDisplay => _formTemplate.GetName();

        public override SelectionItemType ItemType => SelectionItemType.Form;

        public bool GroupNotExisting => _groupNotExisting;

        public AuditShape AuditShape => _formTemplate.AuditShape;

        public Brush StatusBrush
        {
            get
            {
                // Multi-status templates take their first status color and others use Color. A
                // missing value falls back to ColorStatus.DefaultColor before the hex string is
                // parsed.
                string hexColor = _formTemplate.AuditStatusType != AuditStatusType.MultiStatus
                    ? _formTemplate.Color
                    : _formTemplate.ColorsStatus.FirstOrDefault()?.Color;

                hexColor ??= ColorStatus.DefaultColor;

                return new SolidColorBrush(Color.FromHex(hexColor));
            }
        }

        /// <summary>
        /// Etat coché ou non.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the same value raises neither PropertyChanged nor IsCheckedChanged, so
                // parent groups do not recompute for nothing.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    IsCheckedChanged?.Invoke(this, null);
                }
            }
        }

        public override bool IsVisible
        {
            // Forms always report hidden and ignore assignments; only groups take part in
            // ModifyAllVisibilities.
            get
            {
                return false;
            }
            set { }
        }

        /// <summary>
        /// Commande de changement d'état de check.
        /// </summary>
        public Command ToggleIsSelectedCommand { get; set; }
        #endregion

        public AuditFormTemplateFormItemViewModel(AuditFormTemplate formTemplate, bool groupNotExisting = false)
        {
            _formTemplate = formTemplate;
            _groupNotExisting = groupNotExisting;
            ToggleIsSelectedCommand = new Command(() => IsSelected = !IsSelected);
        }

        /// <summary>
        /// A null or empty groupId never matches, so root forms are not treated as children of an
        /// empty group id.
        /// </summary>
        public override bool IsChildrenOf(string groupId) =>
            !string.IsNullOrEmpty(groupId) && string.Equals(_formTemplate.FormGroupId, groupId);

        public override bool IsRootElement() => string.IsNullOrEmpty(_formTemplate.FormGroupId);

    }
}
