namespace BatMobile.SDK
{
    public static class NoDataModeExtensions
    {
        /// <summary>
        /// The message shown when a search finds nothing, or when there is no data at all.
        /// </summary>
        public static string GetText(this NoDataMode mode) => mode == NoDataMode.Search ? Wording.Business.noSearchResult : Wording.Skeleton.noDataAvailable;

        /// <summary>
        /// The picture shown above the message (no such picture ships with the app: the image stays blank).
        /// </summary>
        public static string GetAnimationFile(this NoDataMode mode) => mode == NoDataMode.Search ? "no_search_result.png" : "no_data.png";
    }
}
