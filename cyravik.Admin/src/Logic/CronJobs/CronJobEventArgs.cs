/*
 * Declares handler signatures for cron job work, progress and completion, each with sender and
 * typed args.
 */
namespace cyravik.Admin.Logic.CronJobs
{
    public delegate void CronJobCompletedEventHandler(object sender, CronJobCompletedEventArgs e);

    public delegate void CronJobDoWorkEventHandler(object sender, CronJobDoWorkEventArgs e);

    public delegate void CronJobProgressEventHandler(object sender, CronJobProgressEventArgs e);
}
