/*
 * View model for the intro demo, adding nothing to DemoViewModelBase.
 */
namespace BatMobile.Demo
{
    public class DemoIntroViewModel : DemoViewModelBase
    {
        public DemoIntroViewModel()
        {
        }
    }
}
