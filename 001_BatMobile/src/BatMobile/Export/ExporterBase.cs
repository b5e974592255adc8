using System.Threading.Tasks;

namespace BatMobile.Export
{
    /// <summary>
    /// Base class for all reports exporters.
    /// </summary>
    public abstract class ExporterBase
    {
        /// <summary>
        /// Each exporter supplies the options object sent to the export service.
        /// </summary>
        protected abstract Task<ExportsOptionsBase> GetOptionsAsync();
    }
}
