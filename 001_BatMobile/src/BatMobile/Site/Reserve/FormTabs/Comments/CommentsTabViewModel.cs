/*
 * Drives the comments tab of a reserve. It loads the stored comments into a date-ordered list of
 * CommentViewModel, lets the user add a comment or edit one of their own through one shared
 * editor, and writes the list back when validated. LoadVMAsync must run first: it disables the tab
 * if the site was never synchronized, sets CanComment from the profile and builds the list. The
 * editor's mode depends on _editedComment: null means confirm creates, otherwise confirm replaces
 * that comment's text. Edits only set HasChanged and raise CommentsChanged, and nothing is
 * persisted until ValidateAsync rebuilds the store from the visible list and saves it.
 */
using BatMobile.Modules;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Comments;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.FormTabs.Comments
{
    public class CommentsTabViewModel : ObservableObject, ITabViewModel
    {
        private bool _hasComments;
        private bool _canComment;
        private bool _isTabEnabled;
        private ModuleContext _moduleContext;
        private CommentViewModel _editedComment;
        private string _editorText;
        /// <summary>
        /// Store loaded for the reserve; ValidateAsync creates one when loading found none.
        /// </summary>
        private ReserveComments _reserveComments;

        protected SiteModel _chantier;
        protected ReserveModelBase _reserve;

        public event EventHandler CommentsChanged;

        /// <summary>
        /// Set by any create or edit; ValidateAsync saves only when this is true.
        /// </summary>
        public bool HasChanged { get; private set; }
        public bool IsLoaded { get; set; }

        public ObservableCollectionExtended<CommentViewModel> Comments { get; protected set; }

        public bool HasComments
        {
            get
            {
                return _hasComments;
            }

            set
            {
                _hasComments = value;
                OnPropertyChanged();
            }
        }

        public bool CanComment
        {
            get
            {
                return _canComment;
            }

            set
            {
                _canComment = value;
                OnPropertyChanged();

                // The CanExecute checks of these three commands read CanComment, so they are
                // re-evaluated whenever it changes.
                ConfirmEditionCommand.ChangeCanExecute();
                ConfirmCreationCommand.ChangeCanExecute();
                EditCommentCommand.ChangeCanExecute();
            }
        }

        public Command<string> ConfirmEditionCommand { get; private set; }
        public MutexAsyncCommand<string> ConfirmCreationCommand { get; private set; }
        public Command<CommentViewModel> EditCommentCommand { get; private set; }
        public Command CancelCommand { get; private set; }

        public string EditorText
        {
            get
            {
                return _editorText;
            }
            set
            {
                _editorText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no backing field, so SetEditedComment raises its change notification.
        /// </summary>
        public bool IsEditMode => _editedComment != null;

        public bool IsTabEnabled
        {
            get
            {
                return _isTabEnabled;
            }
            set
            {
                _isTabEnabled = value;
                OnPropertyChanged();
            }
        }

        public CommentsTabViewModel(SiteModel chantier, ReserveModelBase reserve, ModuleContext moduleContext)
        {
            _chantier = chantier;
            _reserve = reserve;
            _moduleContext = moduleContext;

            Comments = new ObservableCollectionExtended<CommentViewModel>();
            // The && chain short-circuits, so _editedComment.Text is read only in edit mode. The
            // text must be non-empty after trimming and must differ from the current text, so
            // unchanged text or "   " keeps confirm disabled.
            ConfirmEditionCommand = new Command<string>(ConfirmEdition, (text) => IsTabEnabled && CanComment && IsEditMode && !string.Equals(text, _editedComment.Text) && !string.IsNullOrEmpty(text?.Trim()));
            // Creation is only possible outside edit mode and with non-blank text.
            ConfirmCreationCommand = new MutexAsyncCommand<string>(ConfirmCreation, (text) => IsTabEnabled && CanComment && !IsEditMode && !string.IsNullOrEmpty(text?.Trim()));
            // Checks only CanComment; whether a given comment can be edited is carried by each
            // CommentViewModel's IsEditable.
            EditCommentCommand = new Command<CommentViewModel>(InitEditComment, vm => CanComment);
            CancelCommand = new Command(CancelComment);

            // HasComments starts true until LoadVMAsync knows better.
            HasComments = true;
            IsTabEnabled = true;
        }

        private async Task ConfirmCreation(string newText)
        {
            // The text is stored as typed (untrimmed), with the session user as author and the
            // current UTC time.
            Comment newComment = new Comment(newText, Session.CurrentUser.UserKey, DateTime.UtcNow);
            // IsFirstUserComment is true when the list is empty or the last comment is by someone
            // else; the new comment is last, so its date always shows.
            CommentViewModel commentVM = new CommentViewModel(_chantier, newComment, CanEditComment(newComment))
            {
                IsFirstUserComment = !(Comments.LastOrDefault()?.Comment.Username.Equals(Session.CurrentUser.UserKey) ?? false),
                DisplayDate = true
            };

            CommentViewModel last = Comments.LastOrDefault();
            if (last != null)
            {
                // The previous last comment keeps its date only if the author differs or more than
                // 60 seconds separate the two; a same-author reply 45 s later hides the earlier
                // date, and one 90 s later keeps it.
                last.DisplayDate = !commentVM.Comment.Username.Equals(last.Comment.Username) || (commentVM.Comment.Date - last.Comment.Date).TotalSeconds > 60;
            }

            Comments.Add(commentVM);

            Services.SegmentAnalyticsService.TrackAction(SDK.Utils.Tracking.TrackingAction.AddComment, null);

            // Awaited so the author's name and initials are loaded before the editor is cleared
            // and listeners are told.
            await commentVM.LoadVMAsync();

            HasComments = true;
            HasChanged = true;
            EditorText = string.Empty;
            CommentsChanged?.Invoke(this, null);
        }

        private void ConfirmEdition(string newText)
        {
            if (_editedComment != null)
            {
                // Updates the comment in memory only; persistence waits for ValidateAsync.
                _editedComment.Text = newText;
                _editedComment.HasChanged = true;

                HasChanged = true;
                // Leaving edit mode before clearing the editor refreshes both confirm commands for
                // creation mode.
                SetEditedComment(null);

                EditorText = String.Empty;

                CommentsChanged?.Invoke(this, null);

                Services.SegmentAnalyticsService.TrackAction(SDK.Utils.Tracking.TrackingAction.ModifyComment, null);
            }
        }

        private void InitEditComment(CommentViewModel editedComment)
        {
            SetEditedComment(editedComment);

            // Prefills the editor, so ConfirmEditionCommand stays disabled until the text actually
            // differs.
            EditorText = editedComment.Text;
        }

        private void CancelComment()
        {
            if (_editedComment != null)
            {
                SetEditedComment(null);
            }

            EditorText = string.Empty;
        }

        /// <summary>
        /// Keeps at most one comment flagged IsInEdition: the previous one is cleared before the
        /// new one is set, then the mode-dependent commands are refreshed.
        /// </summary>
        private void SetEditedComment(CommentViewModel comment)
        {
            if (_editedComment != null)
            {
                _editedComment.IsInEdition = false;
            }

            _editedComment = comment;

            if (_editedComment != null)
            {
                _editedComment.IsInEdition = true;
            }

            OnPropertyChanged(nameof(IsEditMode));
            ConfirmEditionCommand.ChangeCanExecute();
            ConfirmCreationCommand.ChangeCanExecute();
        }

        protected bool CanEditComment(Comment comment)
        {
            // Only the author may edit, and only while the tab is enabled and commenting is
            // allowed. LoadVMAsync sets CanComment before it builds the list, so this sees the
            // loaded value.
            return IsTabEnabled && CanComment && String.Equals(Session.CurrentUser.UserKey, comment.Username);
        }

        public async Task ValidateAsync()
        {
            if (HasChanged)
            {
                if (_reserveComments == null)
                {
                    // No store was loaded, so one is created from the prefixed reserve id, the
                    // site id and the reserve's parent id.
                    _reserveComments = new ReserveComments(ReserveComments.Prefix + _reserve.Id, _chantier.Id, _reserve.GetParentId());
                }

                // The store's list is replaced by the displayed comments in display order, which
                // takes in new comments and edited Comment objects.
                _reserveComments.Comments.Clear();

                foreach (CommentViewModel commentVM in Comments)
                {
                    _reserveComments.Comments.Add(commentVM.Comment);
                }

                await _reserveComments.Save();
            }
        }

        public async Task LoadVMAsync()
        {
            SerializedSiteStates siteStatesHelper = await SerializedSiteStates.GetInstanceAsync();

            // With no recorded synchro version the tab is disabled and nothing loads, so
            // CanComment stays false and the list stays empty.
            if (siteStatesHelper.GetLastSynchroVersion(_chantier.Id) == null)
            {
                IsTabEnabled = false;
                return;
            }

            var module = _reserve.GetModule();
            CanComment = await _reserve.CanProfilModifyReserveAsync(_chantier, module, _moduleContext); 

            _reserveComments = await _reserve.GetReserveCommentsAsync();

            if (_reserveComments != null)
            {
                // The view models are built from a clone of the loaded store; ValidateAsync later
                // refills the store's own list from Comments.
                ReserveComments _reserveCommentsCopy = _reserveComments.Clone();

                HasComments = _reserveCommentsCopy.Comments.Any();

                // Sorted by ascending date; each comment's edit right is decided here with the
                // CanComment just loaded.
                List<CommentViewModel> commentVMs = _reserveCommentsCopy.Comments.OrderBy((comment) => comment.Date).Select((comment) => new CommentViewModel(_chantier, comment, CanEditComment(comment))).ToList();

                for (int cpt = 0; cpt < commentVMs.Count; cpt++)
                {
                    // Marks the first comment of each run by one author.
                    commentVMs[cpt].IsFirstUserComment = cpt == 0 || !commentVMs[cpt - 1].Comment.Username.Equals(commentVMs[cpt].Comment.Username);
                    // A date shows on the last comment, at an author change, or when the next
                    // comment by the same author comes more than 60 seconds later. For A at 0 s, A
                    // at 30 s and B at 40 s, only the second A and B show dates.
                    commentVMs[cpt].DisplayDate = cpt == commentVMs.Count - 1 || !commentVMs[cpt + 1].Comment.Username.Equals(commentVMs[cpt].Comment.Username) || commentVMs[cpt + 1].Comment.Username.Equals(commentVMs[cpt].Comment.Username) && (commentVMs[cpt + 1].Comment.Date - commentVMs[cpt].Comment.Date).TotalSeconds > 60;
                }

                Comments.AddRange(commentVMs);

                foreach (CommentViewModel comment in Comments)
                {
                    // Not awaited, so every author lookup starts at once and finishes in any
                    // order.
                    comment.LoadVMAsync();
                }
            }
            else
            {
                HasComments = false;
            }
        }

        public void LoadAvatars()
        {
            // Only comments flagged HasAvatar whose photo is not yet loaded are retried, and the
            // downloads are not awaited.
            foreach (CommentViewModel comment in Comments.Where((comment) => comment.HasAvatar && !comment.IsAvatarLoaded))
            {
                comment.LoadPhotoAsync();
            }
        }

    }
}
