/*
 * Backs one button of a reserve-state radio group. It shows the state's label and color, tracks
 * whether the state is selected and whether it may be chosen, and raises change notifications for
 * each bound property that depends on those two flags. Whether the button can be chosen comes from
 * a delegate given the state's integer value, evaluated at construction and again whenever
 * ChangeCanExecute is called.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Item;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.StateRadioButtons
{
    public class StateRadioButtonViewModel : ObservableObject
    {
        /// <summary>
        /// Alpha for the background of an unselected button. With a state color of (1, 0, 0, 1),
        /// the unselected background becomes (1, 0, 0, 0.1).
        /// </summary>
        private const double _notSelectedColorOpacity = .1;
        private bool _isEnabled;
        private bool _isSelected;

        public ReserveState CorrespondingState
        {
            get;
            private set;
        }

        public int CorrespondingStateValue => (int)CorrespondingState;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                // IsDisplayed depends on this flag, so it must be notified as well.
                OnPropertyChanged(nameof(IsDisplayed));
            }
        }

        /// <summary>
        /// A full-color border marks the selected button; unselected buttons get a transparent
        /// border.
        /// </summary>
        public Color BorderColor => IsSelected ? (Color)new ReserveStateToColorConverter().Convert(CorrespondingState, typeof(Color), null, null) : Color.Transparent;

        public Color BackgroundColor
        {
            get
            {
                var color = (Color)new ReserveStateToColorConverter().Convert(CorrespondingState, typeof(Color), null, null);
                return IsSelected ? color : new Color(color.R, color.G, color.B, _notSelectedColorOpacity);
            }
        }

        public string Text => CorrespondingState.GetEtatFromValue();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(IsDisplayed));
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        /// <summary>
        /// A selected button stays visible even after it is disabled.
        /// </summary>
        public bool IsDisplayed => IsSelected || IsEnabled;

        public Func<int, bool> CanExecute { get; protected set; }

        public StateRadioButtonViewModel(ReserveState state, Func<int, bool> isEnabled)
        {
            CorrespondingState = state;
            CanExecute = isEnabled;
            ChangeCanExecute();
        }

        /// <summary>
        /// Call this after anything the delegate reads has changed; a null delegate leaves the
        /// button enabled.
        /// </summary>
        public void ChangeCanExecute()
        {
            IsEnabled = CanExecute == null || CanExecute((int)CorrespondingState);
        }
    }
}
