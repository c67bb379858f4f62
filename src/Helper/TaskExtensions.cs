namespace TorroRel.Helper
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without awaiting it; a fault is observed so it is not rethrown later.
        /// </summary>
        public static void IgnoreAwait(this Task task)
        {
            task.ContinueWith(t => System.Diagnostics.Debug.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
