namespace BatMobile.Services.Messager
{
    /// <summary>
    /// Answer to a message: true (confirmed), false (refused) or null (closed without answer), and its toggle.
    /// </summary>
    public struct MessageResult
    {
        public bool? Confirmation { get; }

        public Toggle Toggle { get; }

        public MessageResult(bool? confirmation, Toggle toggle)
        {
            Confirmation = confirmation;
            Toggle = toggle;
        }
    }
}
