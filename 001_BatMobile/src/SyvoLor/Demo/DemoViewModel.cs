using System.Threading.Tasks;
using SyvoLor.Skeleton.ApplicationServices;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using MoreLinq;

namespace SyvoLor.Demo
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
            // The form gets the same ClosePopupCommand, so a close started from the form goes
            // through this confirmation too.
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
            bool result = await AppViewModel.Instance.MessageAsync(string.Empty, SyvoLor.Wording.Skeleton.demoExit, SyvoLor.Wording.Skeleton.ok, SyvoLor.Wording.Skeleton.cancel);
            // Cancelling the confirmation leaves the popup open and saves nothing.
            if (result)
            {
                // Contact details are saved before closing. IsSent is read only after the save,
                // and its negation is passed to the close call.
                await DemoFormViewModel.SaveContactInfos();
                await SyvoLor.Skeleton.ApplicationServices.DemoHelper.CloseDemoPopup(!DemoFormViewModel.IsSent);
            }
        }

        public async Task LoadAsync()
        {
            await DemoFormViewModel.LoadAsync();
        }
    }
}
