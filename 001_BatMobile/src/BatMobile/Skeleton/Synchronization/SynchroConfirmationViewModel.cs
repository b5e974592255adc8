/*
 * Exposes three counts (created, modified, deleted), each paired with a message formatted from a
 * wording template, plus cancel and OK commands supplied by the caller. Setting a count raises
 * change notifications for the count and for its message, so a bound view refreshes both together.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization
{
    public class SynchroConfirmationViewModel : ObservableObject
    {
        public int CreatedCount
        {
            get
            {
                return _createdCount;
            }
            set
            {
                _createdCount = value;
                // The message property has no setter and is derived from the count, so it must be
                // notified here as well or the displayed text stays stale after the count changes.
                OnPropertyChanged(nameof(CreatedCount));
                OnPropertyChanged(nameof(CreatedMessage));
            }
        }

        public int ModifiedCount
        {
            get
            {
                return _modifiedCount;
            }
            set
            {
                _modifiedCount = value;
                OnPropertyChanged(nameof(ModifiedCount));
                OnPropertyChanged(nameof(ModifiedMessage));
            }
        }

        public int DeletedCount
        {
            get
            {
                return _deletedCount;
            }
            set
            {
                _deletedCount = value;
                OnPropertyChanged(nameof(DeletedCount));
                OnPropertyChanged(nameof(DeletedMessage));
            }
        }

        /// <summary>
        /// Rebuilt on every read: with CreatedCount 3, the template's {0} placeholder becomes 3.
        /// </summary>
        public string CreatedMessage { get => string.Format(Wording.Skeleton.synchroConfirmationCreated, CreatedCount); }

        public string ModifiedMessage { get => string.Format(Wording.Skeleton.synchroConfirmationModified, ModifiedCount); }

        public string DeletedMessage { get => string.Format(Wording.Skeleton.synchroConfirmationDeleted, DeletedCount); }

        public Command CancelCommand { get; set; }

        public Command OkCommand { get; set; }

        private int _createdCount;


        private int _modifiedCount;

        private int _deletedCount;

        /// <summary>
        /// Counts are assigned through the properties rather than the fields, so the same
        /// notifications fire during construction as on later updates.
        /// </summary>
        public SynchroConfirmationViewModel(int created, int modified, int deleted, Command cancel, Command ok)
        {
            CreatedCount = created;
            ModifiedCount = modified;
            DeletedCount = deleted;
            CancelCommand = cancel;
            OkCommand = ok;
        }
    }
}
