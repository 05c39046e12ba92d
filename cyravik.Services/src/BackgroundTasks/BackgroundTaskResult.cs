/*
 * Outcome of a background task run: success, repeat, error or none.
 */
namespace cyravik.Services.BackgroundTasks
{
    
    public enum BackgroundTaskResult
    {
        Success,
        Repeat,
        Error,
        None
    }
}
