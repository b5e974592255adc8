using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Demo
{
    /// <summary>
    /// This class is only needed to offer a common parent to all PopupViewModels
    /// used in the Popup
    /// </summary>
    public abstract class DemoViewModelBase : ObservableObject
    {
        #region Constructors
        /// <summary>
        /// Protected so only page view models derive from it. It holds no state of its own.
        /// </summary>
        protected DemoViewModelBase()
        {

        }

        #endregion
    }
}
