/*
 * Runs a signature popup for a reserve and reports whether it was confirmed.
 * LaunchConfirmationProcessAsync builds the popup once, runs LoadVMAsync, shows the popup and then
 * waits on a new TaskCompletionSource. Cancel and Confirm both go through FinalizeProcessAsync,
 * which closes the popup and completes that source with false or true, ending the wait. Strokes
 * collect in CompletedPaths, and any change to that collection or to CurrentStep re-checks whether
 * Confirm may run. Subclasses can override the label, the loading step, the confirm step, the
 * finalize step and the confirm condition.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.SDK.Controls.Drawing;
using BatMobile.Site.Reserve.OPR;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public class QuitusSignatureViewModel : ObservableObject, IDrawingContext
    {
        private TaskCompletionSource<bool> _tcs;
        private TemplatedPopupPage _currentPopup;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _pathsCollectionChangedHandler;
        private ClientSignatureStep _currentStep;

        protected readonly QuitusSignatureMode _mode;
        protected readonly ReserveOprModel _reserve;

        public ObservableCollection<SKPath> CompletedPaths { get; set; }
        public SKSize DrawingSize { get; set; }
        public QuitusSignatureMode Mode => _mode;

        /// <summary>
        /// ConfirmLabel is raised again and the command is re-checked because overrides may base
        /// the label or CanConfirm on the step.
        /// </summary>
        public ClientSignatureStep CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(ConfirmLabel));
                ConfirmCommand.ChangeCanExecute();
            }
        }

        public virtual string ConfirmLabel => Wording.Skeleton.validate;

        public string QuitusSignatureModeTitle => _mode.GetTitleFromMode();
        public string QuitusSignatureModeSubTitle => _mode.GetSubTitleFromMode();

        public DateTime Horodatage { get; set; }

        /// <summary>
        /// The "g" format is the current culture's short date plus short time, so the text changes
        /// with the device locale.
        /// </summary>
        public string HorodatageString => Horodatage.ToString("g");

        #region Commands

        public MutexAsyncCommand CancelCommand { get; set; }
        public MutexAsyncCommand ConfirmCommand { get; set; }

        #endregion

        #region CTor

        public QuitusSignatureViewModel(QuitusSignatureMode mode, ReserveOprModel reserve)
        {
            _mode = mode;
            _reserve = reserve;
            _pathsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(PathsCollectionChanged);
            // Client mode starts at the client information step; every other mode starts at the
            // signature step.
            _currentStep = _mode == QuitusSignatureMode.Client ? ClientSignatureStep.Info : ClientSignatureStep.Signature;

            // The timestamp is taken when the view model is built, not when the signature is
            // confirmed.
            Horodatage = DateTime.Now;
            CompletedPaths = new ObservableCollection<SKPath>();
            CompletedPaths.CollectionChanged += _pathsCollectionChangedHandler.Handler;

            CancelCommand = new MutexAsyncCommand(CancelAsync);
            ConfirmCommand = new MutexAsyncCommand(ConfirmAsync, CanConfirm);
        }

        #endregion

        #region CommonMethods

        /// <summary>
        /// This runs on every add, remove or clear, so Confirm turns on with the first stroke and
        /// turns off again when the strokes are cleared. The null check is needed because the
        /// handler is attached in the constructor before ConfirmCommand is assigned.
        /// </summary>
        private void PathsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ConfirmCommand?.ChangeCanExecute();
        }

        private async Task CancelAsync()
        {
            await FinalizeProcessAsync(false);
        }

        protected virtual async Task ConfirmAsync()
        {
            await FinalizeProcessAsync(true);
        }

        protected virtual Task LoadVMAsync() => Task.FromResult(true);

        /// <summary>
        /// The popup is closed before the waiting caller resumes. TrySetResult ignores any
        /// completion after the first, and the null check skips completion when no launch has
        /// created a source yet.
        /// </summary>
        protected virtual async Task FinalizeProcessAsync(bool confirmationResult)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(_currentPopup);
            _tcs?.TrySetResult(confirmationResult);
        }

        /// <summary>
        /// With the default rule, Confirm needs at least one completed stroke.
        /// </summary>
        protected virtual bool CanConfirm() => CompletedPaths.Any();

        #endregion

        #region DisplayPopupConfirmationProcess

        /// <summary>
        /// The popup is built on the first call and reused after that. Each call creates a new
        /// completion source, so every launch waits for its own result.
        /// </summary>
        public async Task<bool> LaunchConfirmationProcessAsync()
        {
            if (_currentPopup == null)
            {
                _currentPopup = new QuitusSignaturePopup(this, _mode);
            }
            await LoadVMAsync();
            await DisplayPopupService.Instance.PushPopupAsync(_currentPopup);
            _tcs = new TaskCompletionSource<bool>();
            return await _tcs.Task;
        }

        #endregion


        public void UpdateDrawingSize(float width, float height)
        {
            DrawingSize = new SKSize(width, height);
        }
    }
}
