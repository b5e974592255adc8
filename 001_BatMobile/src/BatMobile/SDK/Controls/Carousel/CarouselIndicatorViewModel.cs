/*
 * Holds one carousel indicator's fixed Position and the CurrentPosition it shares with the others.
 * Setting CurrentPosition also raises a change for IsSelected, so bindings on the selection
 * refresh.
 */
using SolbeRia.XForms.SDK.Utils;
namespace BatMobile.SDK.Controls.Carousel
{
    using BatMobile.SDK.Utils;
    using SolbeRia.XForms.SDK.Utils;
    public class CarouselIndicatorViewModel : ObservableObject
    {
        private int _currentPosition;
        public int CurrentPosition
        {
            get => _currentPosition;
            set
            {
                _currentPosition = value;

                OnPropertyChanged(nameof(CurrentPosition));
                // IsSelected is computed and has no setter, so this is the only change signal its
                // bindings receive.
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public int Position { get; }

        public bool IsSelected => Position == CurrentPosition;

        public CarouselIndicatorViewModel(int position)
        {
            Position = position;
        }
    }
}
