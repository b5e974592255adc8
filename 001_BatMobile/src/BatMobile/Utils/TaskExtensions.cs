/*
 * Wraps ConfigureAwait in short extension methods that choose whether an await resumes on the
 * captured context.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BatMobile.Utils
{
    public static class TaskExtensions
    {
        #region Methods

        /// <summary>
        /// After awaiting NoSync, code may run on a pool thread, so it must not touch UI objects.
        /// </summary>
        public static ConfiguredTaskAwaitable NoSync(this Task task)
        {
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable Sync(this Task task)
        {
            return task.ConfigureAwait(true);
        }

        public static ConfiguredTaskAwaitable<T> Sync<T>(this Task<T> task)
        {
            return task.ConfigureAwait(true);
        }

        #endregion
    }
}
