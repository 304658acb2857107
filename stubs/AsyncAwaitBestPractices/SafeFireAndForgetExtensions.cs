// Stand-in for the AsyncAwaitBestPractices package, which the registry here does not serve.
// It holds only what the app calls: Task.SafeFireAndForget() with no arguments.
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        /// <summary>Runs the task without awaiting it; an exception it ends with is observed and dropped.</summary>
        public static async void SafeFireAndForget(this Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
