using BatMobile.Skeleton.Save;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements
{
    using BatMobile.Resources;
    using BatMobile.Site.CompteRendu.Elements;
    using BatMobile.Site.CompteRendu.Models.Elements;
    using BatMobile.Skeleton;
    using BatMobile.Skeleton.Model;
    using BatMobile.Wording;
    using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
    using SolbeRia.XForms.SDK.Utils;
    using Xamarin.Forms;

    public partial class MinuteElementNoteView : Xamarin.Forms.PancakeView.PancakeView
    {
        /// <summary>
        /// Observable binding property for IsInSelectionMode
        /// </summary>
        public static readonly BindableProperty IsInSelectionModeProperty =
           BindableProperty.Create(
               "IsInSelectionMode",
               typeof(bool),
               typeof(MinuteElementNoteView),
               false,
               BindingMode.TwoWay);
    }

    /// <summary>
    /// View Model of <see cref="MinuteElementNoteView"/>
    /// </summary>
    public class MinuteElementNoteViewModel : MinuteElementViewModelBase
    {
        /// <summary>
        /// Element de type <see cref="MinuteElementNote"/>
        /// </summary>
        protected MinuteElementNote _noteElement => Element as MinuteElementNote;

        /// <summary>
        /// Image de la note
        /// </summary>
        BatMobile.Skeleton.Save.PieceJointeViewModel _image;
        public BatMobile.Skeleton.Save.PieceJointeViewModel Image
        {
            get { return _image; }
            // The first photo is built by LoadImageAsync, and may be null.
            set { _image = value; OnPropertyChanged("Image"); }
        }

        /// <summary>
        /// Type de note
        /// </summary>
        public MinuteNoteType Type
        {
            get => _noteElement.Type;
            set
            { 
                // The type is written to the element before the notifications, so every dependent
                // property reads the new value.
                _noteElement.Type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("IsTask");
                OnPropertyChanged("IsDone");
                OnPropertyChanged("IsInProgress");
                OnPropertyChanged("IsInProgressOrDone");
                OnPropertyChanged("StateColor");
                OnPropertyChanged("StateLabel");
                // ReelDatesString and IsLate both depend on the type through IsDone and IsTask.
                OnPropertyChanged("ReelDatesString");
                OnPropertyChanged("IsLate");
            }
        }

        /// <summary>
        /// Etat de la note
        /// </summary>
        public MinuteNoteState State
        {
            get => _noteElement.State;
            set
            { 
                _noteElement.State = value;
                // Changing the state of a plain note promotes it to a task. The Type setter raises
                // its own notifications, including IsTask and IsLate, which this setter does not
                // raise.
                if (Type == MinuteNoteType.Note)
                    Type = MinuteNoteType.Task;
                OnPropertyChanged("State");
                OnPropertyChanged("StateColor");
                OnPropertyChanged("StateLabel");
                OnPropertyChanged("IsInProgress");
                OnPropertyChanged("IsDone");
                OnPropertyChanged("IsInProgressOrDone");
                // ReelDatesString shows the end date only once the task is done. Otherwise it
                // shows the lowercased in-progress wording.
                OnPropertyChanged("ReelDatesString");
            }
        }

        /// <summary>
        /// Couleur attribuée à l'etat de la note
        /// </summary>
        public Color StateColor =>
            Type == MinuteNoteType.Task ? State.ToColor() : (Color)Colors.GetColor("MinuteNoteColor");
           
        
        /// <summary>
        /// Libellé de l'etat de la note ou du type si ce n'est pas une tâche
        /// </summary>
        public string StateLabel =>
            IsTask ? State.StateToString() : Type.TypeToString();

        /// <summary>
        /// Retourne une valeur indiquant si la note est une tâche
        /// </summary>
        public bool IsTask =>
            Type == MinuteNoteType.Task;

        /// <summary>
        /// Retourne une valeur indiquant si la note est une tâche non finie
        /// </summary>
        public bool IsInProgress =>
            IsTask && State == MinuteNoteState.InProgress;

        /// <summary>
        /// Retourne une valeur indiquant si la note est une tâche terminée
        /// </summary>
        public bool IsDone =>
            IsTask && State == MinuteNoteState.Done;

        /// <summary>
        /// Retourne une valeur indiquant si la note est une tâche en cours ou terminée
        /// </summary>
        public bool IsInProgressOrDone =>
            (IsTask && IsInProgress) || IsDone;
        
        /// <summary>
        /// Taille de l'image
        /// </summary>
        public PhotoSize PictureSize
        {
            // The element property is named PicturesSize, while this view model property is named
            // PictureSize.
            get => _noteElement.PicturesSize;
            set
            { 
                _noteElement.PicturesSize = value;
                OnPropertyChanged("PictureSize");
            }
        }

        /// <summary>
        /// Avancement
        /// </summary>
        public double Completion
        {
            get => _noteElement.Completion;
            set
            {
                _noteElement.Completion = value;
                // Setting any completion value, including 0, marks the task as having a
                // completion.
                HasCompletion = true;
                OnPropertyChanged("Completion");
            }
        }

        /// <summary>
        /// Booléen indiquant si la tâche a un avancement
        /// </summary>
        public bool HasCompletion
        {
            get => _noteElement.HasCompletion;
            set
            {  
                _noteElement.HasCompletion = value;
                OnPropertyChanged("HasCompletion");
                // CompletionState reads "-%" when HasCompletion is false, and for example "50%"
                // when Completion is 50.
                OnPropertyChanged("CompletionState");
            }
        }

        /// <summary>
        /// Retourne un string représentant l'avancement de la tâche
        /// </summary>
        public string CompletionState =>
            (HasCompletion ? Completion.ToString() : "-") + "%";

        /// <summary>
        /// Tâche à normes PM
        /// </summary>
        public bool PM
        {
            get => _noteElement.PM;
            set
            { 
                _noteElement.PM = value;
                OnPropertyChanged("PM");
            }
        }

        /// <summary>
        /// Note urgente
        /// </summary>
        public bool IsUrgent
        {
            get => _noteElement.IsUrgent;
            set
            { 
                _noteElement.IsUrgent = value;
                OnPropertyChanged("IsUrgent");
            }
        }

        /// <summary>
        /// Temps en minutes avant de générer une notification
        /// </summary>
        public int Reminder
        {
            // The comment above gives the unit as minutes. No range check is made, so any int,
            // including a negative one, is stored.
            get => _noteElement.Reminder;
            set
            { 
                _noteElement.Reminder = value;
                OnPropertyChanged("Reminder");
            }
        }

        /// <summary>
        /// Format de date utilisé
        /// </summary>
        public DateFormat DateFormat
        {
            get => _noteElement.DateFormat;
            set
            { 
                _noteElement.DateFormat = value;
                OnPropertyChanged("DateFormat");
                // All date strings are formatted with DateFormat, so each of them is refreshed
                // here.
                OnPropertyChanged("ExpectedDatesString");
                OnPropertyChanged("ReelDatesString");
                OnPropertyChanged("StartDateString");
                OnPropertyChanged("EndDateString");
            }
        }

        /// <summary>
        /// Nombre d'images
        /// </summary>
        public int PicturesCount => _noteElement.Pictures.Count;

        /// <summary>
        /// Retourne les dates prévues sous forme de string
        /// </summary>
        public string ExpectedDatesString =>
            BuildDatesRangeString(ExpectedStartDate, ExpectedEndDate);

        /// <summary>
        /// Retourne les dates sous forme de string
        /// </summary>
        public string ReelDatesString =>
            BuildDateString(StartDate) + " - " + (IsDone ? BuildDateString(EndDate) : Wording.Minutes.inProgress.ToLower());

        /// <summary>
        /// Retourne la date de début sous forme de string
        /// </summary>
        public string StartDateString =>
            BuildDateString(StartDate);

        /// <summary>
        /// Retourne la date de fin sous forme de string
        /// </summary>
        public string EndDateString =>
            BuildDateString(EndDate);

        /// <summary>
        /// Temps de retard en jours
        /// </summary>
        int _delay;
        /// <summary>
        /// Temps de retard en jours
        /// </summary>
        public int Delay
        {
            // The delay lives only in this view model and is not stored on the element. It stays 0
            // until LoadVMAsync computes it.
            get => _delay;
            set
            {
                _delay = value; 
                OnPropertyChanged("Delay");
                // IsLate requires both a Task type and a Delay above 0, so a note with a delay is
                // never shown as late.
                OnPropertyChanged("IsLate");
            }
        }

        /// <summary>
        /// Week formats use the week letter and every other format uses the day letter. The
        /// DateFormat setter does not notify this property, so LoadVMAsync raises it.
        /// </summary>
        public string DelaySuffix =>
            _noteElement.DateFormat == DateFormat.Week ? Minutes.weekLetter : Minutes.dayLetter;

        /// <summary>
        /// Retourne un booléen précisant si la note est en retard.
        /// </summary>
        public bool IsLate =>
            Type == MinuteNoteType.Task && Delay > 0;

        /// <summary>
        /// Date de création
        /// </summary>
        public DateTime CreationDate
        {
            get => _noteElement.CreationDate;
            set
            { 
                _noteElement.CreationDate = value;
                OnPropertyChanged("CreationDate");
            }
        }

        /// <summary>
        /// Date prévue de début de la tâche
        /// </summary>
        public DateTime ExpectedStartDate
        {
            get => _noteElement.ExpectedStartDate;
            set
            { 
                _noteElement.ExpectedStartDate = value;
                OnPropertyChanged("ExpectedStartDate");
                // ExpectedDatesString shows both expected dates with no ordering check, so an end
                // date before the start date is displayed as given.
                OnPropertyChanged("ExpectedDatesString");
            }
        }

        /// <summary>
        /// Date prévue de fin de la tâche
        /// </summary>
        public DateTime ExpectedEndDate
        {
            get => _noteElement.ExpectedEndDate;
            set
            { 
                _noteElement.ExpectedEndDate = value;
                OnPropertyChanged("ExpectedEndDate");
                OnPropertyChanged("ExpectedDatesString");
            }
        }

        /// <summary>
        /// Date réelle de début de la tâche
        /// </summary>
        public DateTime StartDate
        {
            get => _noteElement.StartDate;
            set
            { 
                _noteElement.StartDate = value;
                OnPropertyChanged("StartDate");
                // A start date equal to ApplicationServices.NO_DATE_SELECTED is displayed with the
                // "to define" wording.
                OnPropertyChanged("ReelDatesString");
                OnPropertyChanged("StartDateString");
            }
        }

        /// <summary>
        /// Date réelle de fin de la tâche
        /// </summary>
        public DateTime EndDate
        {
            get => _noteElement.EndDate;
            set
            { 
                _noteElement.EndDate = value;
                OnPropertyChanged("EndDate");
                OnPropertyChanged("ReelDatesString");
                OnPropertyChanged("EndDateString");
            }
        }

        /// <summary>
        /// Retourne le premier jour de semaine
        /// </summary>
        public DayOfWeek FirstDayOfWeek =>
            DateTools.GetFirstDayOfWeek(true);

        /// <summary>
        /// Constructor
        /// </summary>
        public MinuteElementNoteViewModel(MinuteElementBase element, SiteMinuteInfos minuteInfos) : base(element, minuteInfos)
        {
            // These entries add insertion of a title, a note or a free note below this element to
            // the secondary options.
            SecondaryOptions.Add(new DropDownItem(
                TreeViewInsertionType.TitleUnder.InsertionTypeToLabel(), 
                new Command(() => InsertElement(TreeViewInsertionType.TitleUnder))));
            
            SecondaryOptions.Add(new DropDownItem(
                TreeViewInsertionType.NoteUnder.InsertionTypeToLabel(), 
                new Command(() => InsertElement(TreeViewInsertionType.NoteUnder))));

            SecondaryOptions.Add(new DropDownItem(
                TreeViewInsertionType.NoteLibreUnder.InsertionTypeToLabel(), 
                new Command(() => InsertElement(TreeViewInsertionType.NoteLibreUnder))));
        }

        /// <summary>
        /// This method is virtual so the picture source can be replaced, for example by a subclass.
        /// </summary>
        protected virtual async Task<MinuteElementPicture> GetPictureAsync(string id)
        {
            return await LazySerialization.GetAsync<MinuteElementPicture>(id);
        }

        /// <summary>
        /// Retourne un string représentant un range de dates
        /// </summary>
        public string BuildDatesRangeString(DateTime from, DateTime to) =>
            BuildDateString(from) + " - " + BuildDateString(to);

        /// <summary>
        /// Retourne un string représentant une date
        /// </summary>
        public string BuildDateString(DateTime from) =>
            from == ApplicationServices.NO_DATE_SELECTED ? Minutes.toDefine : _noteElement.DateFormat.GetDateToString(from);

        /// <summary>
        /// Charge les données nécessaire à l'affichage
        /// </summary>
        public async Task LoadVMAsync()
        {
            await LoadImageAsync();
            // PicturesCount has no setter, so it is refreshed here once the pictures are loaded.
            OnPropertyChanged("PicturesCount");

            // The delay is computed asynchronously for the current site minute. Assigning it
            // through the property also refreshes IsLate.
            Delay = await _noteElement.ComputeDelayAsync(_minuteInfos.SiteMinuteId);
            // DelaySuffix is raised here because no setter notifies it.
            OnPropertyChanged("DelaySuffix");
        }

        /// <summary>
        /// Charge l'image
        /// </summary>
        public virtual async Task LoadImageAsync()
        {
            // The image is cleared first. A note with no picture, a picture that cannot be loaded,
            // or a picture without attachments then shows no image instead of the previous one.
            Image = null;

            var firstPictureId = _noteElement.Pictures.FirstOrDefault();
            // A note with no picture ids has a null first id, and the lookup is skipped.
            if (firstPictureId != null)
            {
                // photo
                var picture = await GetPictureAsync(firstPictureId);

                // vignette
                var pj = picture?.GetPieceJointes().FirstOrDefault();
                // The picture may be null, or may have no attachments. In both cases Image stays
                // null.
                if (pj != null)
                {
                    // Only the first attachment of the first picture is shown.
                    Image = new PieceJointeViewModel(picture, pj);
                }
            }
        }
        
        /// <summary>
        /// Copy l'élément dans le model de l'item courant. Ne pas modifier le nom de l'élément (<see cref="MinuteElementBase.Name"/>)
        /// </summary>
        public override async Task Copy(MinuteElementBase from)
        {
            // The base copy runs first, so the note-specific values below are applied on top of
            // whatever it sets.
            await base.Copy(from);

            var noteFrom = from as MinuteElementNote;
            if (noteFrom != null)
            {
                // State must be set before Type. The State setter turns a Note into a Task, and
                // the Type assignment on the next line then restores the source's real type.
                // Swapping these two lines would turn every copied plain note into a task.
                State = noteFrom.State;
                Type = noteFrom.Type;
                // The Completion setter always forces HasCompletion to true. HasCompletion is
                // therefore copied after it, so a source without completion ends with false again.
                Completion = noteFrom.Completion;
                // This also raises CompletionState, which the Completion setter only refreshes
                // through HasCompletion.
                HasCompletion = noteFrom.HasCompletion;
                PM = noteFrom.PM;
                IsUrgent = noteFrom.IsUrgent;
                Reminder = noteFrom.Reminder;
                // Rebuilding from Ticks keeps the same instant but gives a DateTimeKind of
                // Unspecified, whatever the source's Kind was.
                CreationDate = new DateTime(noteFrom.CreationDate.Ticks);
                ExpectedStartDate = new DateTime(noteFrom.ExpectedStartDate.Ticks);
                ExpectedEndDate = new DateTime(noteFrom.ExpectedEndDate.Ticks);
                StartDate = new DateTime(noteFrom.StartDate.Ticks);
                EndDate = new DateTime(noteFrom.EndDate.Ticks);
                _noteElement.Pictures = noteFrom.Pictures;
                PictureSize = noteFrom.PicturesSize;
                DateFormat = noteFrom.DateFormat;
                // These two values feed ComputeDelayAsync. They are written straight to the model
                // because the delay is recomputed by LoadVMAsync below.
                _noteElement.DelayComputationMode = noteFrom.DelayComputationMode;
                _noteElement.CustomDelayReferenceDate = noteFrom.CustomDelayReferenceDate;

                // Image, PicturesCount and Delay are not set by the assignments above. They are
                // derived from the copied pictures and delay settings, so they are reloaded here.
                await LoadVMAsync();
            }
        }
    }
}
