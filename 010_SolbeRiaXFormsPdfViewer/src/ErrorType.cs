namespace SolbeRia.XForms.PdfViewer
{
    /// <summary>
    /// Result of loading a document into the platform handler.
    /// </summary>
    public enum ErrorType
    {
        OK,
        None,
        NotLoaded,
        LoadStreamCanceled,
        InvalidFile,
        CorruptedFile,
        WrongPassword,
        IncorrectPassword,
        Password,
        UnsupportedSecurityScheme,
        UnsupportedFeatures,
        UnlimitedJavaScript,
        UnknownError,
        Unknown
    }
}
