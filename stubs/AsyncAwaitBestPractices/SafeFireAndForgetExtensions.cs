// Stand-in for the NuGet package AsyncAwaitBestPractices (not served here); not the package itself.
namespace AsyncAwaitBestPractices;

public static class SafeFireAndForgetExtensions
{
    /// <summary>
    /// Runs the task without awaiting it; an exception it ends with goes to <paramref name="onException"/>
    /// (or is dropped) instead of being lost unobserved or crashing the caller.
    /// </summary>
    public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null, bool continueOnCapturedContext = false)
    {
        try
        {
            await task.ConfigureAwait(continueOnCapturedContext);
        }
        catch (Exception ex)
        {
            onException?.Invoke(ex);
        }
    }
}
