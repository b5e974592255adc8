namespace SolbeRia.XForms.SDK.Services
{
    /// <summary>
    /// Services that the SDK's views use, given by the application at its start.
    /// </summary>
    public static class ServicesManager
    {
        public static IDisplayPopupService DisplayPopupService { get; set; }

        public static IMessageService MessageService { get; set; }

        public static ConnectivityService ConnectivityService { get; set; }
    }
}
