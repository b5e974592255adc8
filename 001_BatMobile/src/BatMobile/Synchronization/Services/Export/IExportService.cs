using BatMobile.Export.Jobs;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.Export
{
    /// <summary>
    /// Sends export options to the server, which answers with the pipeline of jobs it started.
    /// </summary>
    public interface IExportService<T>
    {
        Task<ExportPipelineDto> ExportAsync(T options);
    }
}
