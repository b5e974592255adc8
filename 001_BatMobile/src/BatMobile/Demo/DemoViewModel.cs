/*
 * Holds the demo popup's pages and the current position, with the form page also kept in its own
 * property so closing and loading can reach it. Closing asks the user to confirm, then saves the
 * form's contact infos and closes the popup.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using MoreLinq;

namespace BatMobile.Demo
{
    public class DemoViewModel : ObservableObject
    {
        #region Properties

        private int _position;
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }


        public MutexAsyncCommand ClosePopupCommand { get; set; }
        public ObservableCollectionExtended<DemoViewModelBase> Pages { get; private set; }

        public DemoFormViewModel DemoFormViewModel { get; set; }

        #endregion

        public DemoViewModel()
        {
            ClosePopupCommand = new MutexAsyncCommand(async () => await CloseAsync());
            // The form gets the same close command as the popup, and this same instance is added
            // to Pages, so both refer to one object.
            DemoFormViewModel = new DemoFormViewModel(ClosePopupCommand);
            Pages = new ObservableCollectionExtended<DemoViewModelBase>()
            {
                new DemoIntroViewModel(),
                new DemoInfosViewModel(),
                DemoFormViewModel
            };
        }

        protected async Task CloseAsync()
        {
            bool result = await AppViewModel.Instance.MessageAsync(string.Empty, BatMobile.Wording.Skeleton.demoExit, BatMobile.Wording.Skeleton.ok, BatMobile.Wording.Skeleton.cancel);
            if (result)
            {
                await DemoFormViewModel.SaveContactInfos();
                // Passes true when the form has not been sent.
                await BatMobile.Skeleton.ApplicationServices.DemoHelper.CloseDemoPopup(!DemoFormViewModel.IsSent);
            }
        }

        public async Task LoadAsync()
        {
            // Loading reaches only the form page; the intro and infos pages are not loaded here.
            await DemoFormViewModel.LoadAsync();
        }
    }
}
