using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Edition
{
    /// <summary>
    /// One reserve offered as the previous reserve of a pending one: its number and title, with an
    /// index when several offered reserves read the same. A null model stands for "no previous
    /// reserve" and reads empty.
    /// </summary>
    public class ReservePresentationViewModel : ObservableObject
    {
        private string _shortResumeIndex;

        public ReservePresentationViewModel(ReserveModelBase model)
        {
            Model = model;
        }

        public ReserveModelBase Model { get; }

        public string ShortResume => Model == null ? string.Empty : $"{Wording.Skeleton.number}{Model.Number} {Model.Intitule}";

        public string ShortResumeIndex
        {
            get => _shortResumeIndex;
            set
            {
                _shortResumeIndex = value;
                OnPropertyChanged(nameof(ShortResumeIndex));
                OnPropertyChanged(nameof(Presentation));
            }
        }

        public string Presentation => string.IsNullOrEmpty(ShortResumeIndex) ? ShortResume : $"{ShortResume} ({ShortResumeIndex})";

        public override string ToString() => Presentation;
    }
}
