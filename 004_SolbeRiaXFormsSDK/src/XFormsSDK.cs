using SolbeRia.XForms.SDK.Services;

namespace SolbeRia.XForms.SDK
{
    /// <summary>
    /// Entry point of the SDK: the application hands it the services its views use.
    /// </summary>
    public static class XFormsSDK
    {
        public static void InitServices(IDisplayPopupService displayPopupService, ConnectivityService connectivityService, IMessageService messageService)
        {
            ServicesManager.DisplayPopupService = displayPopupService;
            ServicesManager.ConnectivityService = connectivityService;
            ServicesManager.MessageService = messageService;
        }
    }
}
