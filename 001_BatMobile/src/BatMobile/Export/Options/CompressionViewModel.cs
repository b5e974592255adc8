/*
 * Gives Compression values localized display text and wraps them in a view model whose ToString
 * shows that text, so a picker can list the raw enum values and still show readable labels.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class CompressionExtensions
    {
        public static string ValueToString(this Compression compression)
        {
            switch (compression)
            {
                case Compression.None:
                    return Wording.Business.compressionNone;
                case Compression.Default:
                    return Wording.Business.compressionDefault;
                case Compression.Level1:
                    // Level1 shows the degrade wording; any value without a case here gives an
                    // empty string.
                    return Wording.Business.compressionDegrade;
            }
            return string.Empty;
        }

        public static CompressionViewModel ToViewModel(this Compression compression)
        {
            return new CompressionViewModel(compression);
        }
    }

    public class CompressionViewModel
    {
        public Compression Compression { get; set; }

        public CompressionViewModel(Compression compression)
        {
            Compression = compression;
        }

        public override string ToString()
        {
            return Compression.ValueToString();
        }
    }
}
