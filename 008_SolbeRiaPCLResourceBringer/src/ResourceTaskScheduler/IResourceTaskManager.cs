using System.Threading;
using System.Threading.Tasks;

namespace SolbeRia.PCL.ResourceBringer.ResourceTaskScheduler {
    /// <summary>
    /// Handle ResourceBringer requests
    /// </summary>
    public interface IResourceTaskManager {

        /// <summary>
        /// Handle mono-thread execution of tasks and avoid multiple requests on the same file error states
        /// </summary>
        /// <param name="id">Name of the file (with its extension)</param>
        /// <param name="task">The <see cref="Task"/> to executes if none exists if cache</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        Task ManageTaskAsync(string id, Task task, CancellationToken token);
    }
}
