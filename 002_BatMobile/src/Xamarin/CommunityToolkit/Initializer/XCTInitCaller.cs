namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This class only exists because in .Net Core 3, the Assembly is ommitted if no direct caller exists (i.e. if only referenced by generated code)
    /// </summary>
    sealed class XCTInitCaller
    {
        /// <summary>
        /// Direct call so the toolkit assembly keeps a caller outside generated code and is not
        /// left out.
        /// </summary>
        public void CallInit() => Helpers.XCT.Init();
    }
}
