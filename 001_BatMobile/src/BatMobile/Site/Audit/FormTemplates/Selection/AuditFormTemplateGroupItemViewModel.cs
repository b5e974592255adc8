/*
 * One group node of the template picker tree, whose children are held in Groups and Forms.
 * RefreshAsync rebuilds Items from them in sorted order, and adding to Items subscribes this node
 * to each child's IsCheckedChanged. A child change recomputes AreAllSubGroupsChecked, which raises
 * this node's own IsCheckedChanged and so bubbles up to its parent. A direct setting of the flag
 * is pushed down to all descendants through SetAllChildren, and _computeFromEvent tells the two
 * directions apart.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.FormTemplates.Composition;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.FormTemplates.Selection
{
    public class AuditFormTemplateGroupItemViewModel : AuditFormTemplateItemViewModelBase
    {
        #region Champs

        /// <summary>
        /// True only while ComputeAllCheckedFlag writes AreAllSubGroupsChecked, so that write does
        /// not cascade back down to the children.
        /// </summary>
        private bool _computeFromEvent;
        private bool _isVisible;
        private bool _areAllSubGroupsChecked;
        protected AuditFormTemplateGroup _formTemplateGroup;
        protected ObservableCollection<AuditFormTemplateItemViewModelBase> _formTemplateItems;
        /// <summary>
        /// Kept in a field so the wrapper lives as long as this view model, because Items only
        /// receives its Handler delegate.
        /// </summary>
        protected WeakEventHandler<NotifyCollectionChangedEventArgs> _itemsCollectionChangedHandler;
        #endregion


        #region Events
        public event EventHandler IsCheckedChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Id du groupe.
        /// </summary>
        public override string Id => _formTemplateGroup.Id;

        public override string LabelToDisplay => _formTemplateGroup.Name;

        public override SelectionItemType ItemType => SelectionItemType.Group;

        public override bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Liste d'enfants.
        /// </summary>
        public ObservableCollectionExtended<AuditFormTemplateItemViewModelBase> Items { get; set; }

        /// <summary>
        /// Liste d'enfants qui sont des formulaires.
        /// </summary>
        public List<AuditFormTemplateFormItemViewModel> Forms { get; set; }

        /// <summary>
        /// Liste d'enfants qui sont des groupes.
        /// </summary>
        public List<AuditFormTemplateGroupItemViewModel> Groups { get; set; }

        /// <summary>
        /// Indique si le groupe contient des enfants.
        /// </summary>
        public bool IsEmpty => !Items.Any();

        public bool AreAllSubGroupsChecked
        {
            get
            {
                return _areAllSubGroupsChecked;
            }
            set
            {
                if (value != _areAllSubGroupsChecked)
                {
                    _areAllSubGroupsChecked = value;
                    OnPropertyChanged(nameof(AreAllSubGroupsChecked));
                    IsCheckedChanged?.Invoke(this, null);

                    // Example: when one of two checked forms is unchecked, the recompute sets the
                    // flag to false with _computeFromEvent true. Without this check,
                    // SetAllChildren(false) would also uncheck the other form.
                    if (!_computeFromEvent)
                    {
                        SetAllChildren(value);
                    }

                }
            }
        }

        /// <summary>
        /// Commande de changement de visibilité.
        /// </summary>
        public Command ChangeVisibilityCommand { get; set; }

        #endregion

        public AuditFormTemplateGroupItemViewModel(AuditFormTemplateGroup formTemplateGroup)
        {
            _formTemplateGroup = formTemplateGroup;
            Items = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>();
            Forms = new List<AuditFormTemplateFormItemViewModel>();
            Groups = new List<AuditFormTemplateGroupItemViewModel>();
            _itemsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ItemsCollectionChanged);
            Items.CollectionChanged += _itemsCollectionChangedHandler.Handler;
            ChangeVisibilityCommand = new Command(() => IsVisible = !IsVisible);
        }

        /// <summary>
        /// Children notify this node only once they are in Items, that is after RefreshAsync. The
        /// flag itself is always computed from Groups and Forms.
        /// </summary>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems.OfType<AuditFormTemplateFormItemViewModel>())
                {
                    newItem.IsCheckedChanged += NewItem_IsCheckedChanged;
                }

                foreach (var newItem in e.NewItems.OfType<AuditFormTemplateGroupItemViewModel>())
                {
                    newItem.IsCheckedChanged += NewItem_IsCheckedChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems.OfType<AuditFormTemplateFormItemViewModel>())
                {
                    oldItem.IsCheckedChanged -= NewItem_IsCheckedChanged;
                }

                foreach (var oldItem in e.OldItems.OfType<AuditFormTemplateGroupItemViewModel>())
                {
                    oldItem.IsCheckedChanged -= NewItem_IsCheckedChanged;
                }
            }

            // Recomputed after every change to Items, including the Clear and AddRange done by
            // RefreshAsync.
            ComputeAllCheckedFlag();
        }

        private void NewItem_IsCheckedChanged(object sender, EventArgs e)
        {
            ComputeAllCheckedFlag();
        }

        private void ComputeAllCheckedFlag()
        {
            _computeFromEvent = true;
            // All is true on an empty list, so a group with no children counts as fully checked.
            // Example: one subgroup whose flag is true, with form A checked and form B unchecked,
            // gives false; checking B gives true.
            AreAllSubGroupsChecked = Groups?.All(g => g.AreAllSubGroupsChecked) == true && Forms?.All(f => f.IsSelected) == true;
            _computeFromEvent = false;
        }

        /// <summary>
        /// Recurses into subgroups first, then sets each form. Each form change raises
        /// IsCheckedChanged, which recomputes this node's flag along the way.
        /// </summary>
        public void SetAllChildren(bool value)
        {
            foreach (var group in Groups)
            {
                group.SetAllChildren(value);
            }

            foreach (var formTemplate in Forms)
            {
                formTemplate.IsSelected = value;
            }
        }

        public override bool IsChildrenOf(string groupId) =>
            !string.IsNullOrEmpty(groupId) && string.Equals(_formTemplateGroup.FormGroupId, groupId);

        public override bool IsRootElement() => string.IsNullOrEmpty(_formTemplateGroup.FormGroupId);

        public async Task RefreshAsync(CompositionSort sort = CompositionSort.GroupThenForm)
        {
            // Items is emptied and refilled, so its order reflects only the latest sort. Groups
            // and forms are each ordered by LabelToDisplay.
            Items.Clear();
            var groups = Groups.OrderBy(g => g.LabelToDisplay);
            var forms = Forms.OrderBy(g => g.LabelToDisplay);

            if (sort == CompositionSort.GroupThenForm)
            {
                Items.AddRange(groups.Concat<AuditFormTemplateItemViewModelBase>(forms));
            }
            else
            {
                Items.AddRange(forms.Concat<AuditFormTemplateItemViewModelBase>(groups));
            }

            // IsEmpty is derived from Items, so its change is notified by hand after the rebuild.
            OnPropertyChanged(nameof(IsEmpty));

            // Subgroups are refreshed concurrently with the same sort, down the whole tree.
            await Task.WhenAll(Groups.Select(g => g.RefreshAsync(sort)).ToList());
        }

        public void ModifyAllVisibilities(bool visibility)
        {
            // Visibility is applied to this group and every subgroup, while forms keep their fixed
            // hidden state.
            IsVisible = visibility;
            foreach (var group in Groups)
            {
                group.ModifyAllVisibilities(visibility);
            }
        }
    }
}
