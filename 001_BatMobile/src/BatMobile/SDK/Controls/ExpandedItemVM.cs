/*
 * Wraps one source item for a FilterableComboBoxBase list. The item becomes the BindingContext,
 * and the parent supplies the text styles and colours. FontAttributes, FontColor and
 * BackgroundColor are derived from those parent values plus this item's selected and emphasis
 * state. They are re-announced when Selected changes or when an emphasizable item raises
 * PropertyChanged. SelectionCommand reports taps back to the parent. Dispose detaches the item
 * handler.
 */
using System;
using System.ComponentModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class ExpandedItemVM : BindableObject, IDisposable
    {
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(string), typeof(ExpandedItemVM), default(string));

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(ExpandedItemVM), default(string));

        private bool _selected;
        /// <summary>
        /// Source of every style value read by the derived properties below.
        /// </summary>
        private FilterableComboBoxBase _parent;
        /// <summary>
        /// Cached copy of the item's NeedEmphasis, refreshed by ResetEmphasisAttributes. It stays
        /// false when the item is not an IEmphasizableItem or the parent is null.
        /// </summary>
        private bool _needEmphasis;

        public string Content
        {
            get => (string)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool Selected
        {
            get => _selected;
            // FontColor and BackgroundColor depend on _selected, so their change notices are
            // raised too. All three are raised even when the value is unchanged.
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
                OnPropertyChanged(nameof(FontColor));
                OnPropertyChanged(nameof(BackgroundColor));
            }

        }

        public FontAttributes FontAttributes => _needEmphasis ? _parent.EmphasizedTextStyle : _parent.ItemTextStyle;

        public Color FontColor
        {
            // Selection takes precedence over emphasis: a selected, emphasized item gets
            // SelectedTextColor, and an unselected, emphasized item gets EmphasizedTextColor.
            get
            {
                if (_selected)
                {
                    return _parent.SelectedTextColor;
                }

                return _needEmphasis ? _parent.EmphasizedTextColor : _parent.ItemTextColor;
            }
        }

        public Color BackgroundColor => _selected ? _parent.SelectedBackgroundColor : _parent.ItemBackgroundColor;

        public Command SelectionCommand { get; }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        public ExpandedItemVM(object src, FilterableComboBoxBase parent)
        {
            BindingContext = src;
            _parent = parent;

            // Subscribes only when there is a parent, matching the condition
            // ResetEmphasisAttributes uses.
            if (src is IEmphasizableItem emphasizableItem && parent != null)
            {
                emphasizableItem.PropertyChanged += OnItemPropertyChanged;
            }

            ResetEmphasisAttributes();

            // The parameter must be the string "True" or "False", in any case, because bool.Parse
            // decides whether the parent should close. A non-string parameter fails the cast, and
            // any other text throws.
            SelectionCommand = new Command(shouldClose => { parent.OnListItemTapped(this, bool.Parse((string)shouldClose)); });

        }

        private void ResetEmphasisAttributes()
        {
            if (BindingContext is IEmphasizableItem item && _parent != null)
            {
                _needEmphasis = item.NeedEmphasis;
                OnPropertyChanged(nameof(FontAttributes));
                OnPropertyChanged(nameof(FontColor));
            }
        }

        /// <summary>
        /// Maps a changed property name to the derived properties that depend on it; names not
        /// listed are ignored.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IEmphasizableItem.NeedEmphasis):
                    ResetEmphasisAttributes();
                    break;
                case nameof(FilterableComboBoxBase.SelectedTextColor):
                case nameof(FilterableComboBoxBase.ItemTextColor):
                case nameof(FilterableComboBoxBase.EmphasizedTextColor):
                    OnPropertyChanged(nameof(FontColor));
                    break;
                case nameof(FilterableComboBoxBase.ItemTextStyle):
                case nameof(FilterableComboBoxBase.EmphasizedTextStyle):
                    OnPropertyChanged(nameof(FontAttributes));
                    break;
                case nameof(FilterableComboBoxBase.SelectedBackgroundColor):
                case nameof(FilterableComboBoxBase.ItemBackgroundColor):
                    OnPropertyChanged(nameof(BackgroundColor));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Repeated calls do nothing once disposedValue is set. The handler and the Content binding
        /// are removed only when the item is an IEmphasizableItem.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (BindingContext is IEmphasizableItem item)
                    {
                        item.PropertyChanged -= OnItemPropertyChanged;
                        RemoveBinding(ContentProperty);
                    }

                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
