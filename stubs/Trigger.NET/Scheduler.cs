// Stand-in for Trigger.NET (not served): scheduler, jobs and their configuration as 039 (cyravik.Admin) calls them.
using System;
using System.Collections.Generic;
using System.Threading;
using Trigger.NET.Cron;
using Trigger.NET.FluentAPI;
using Trigger.NET.WaitSources;

namespace Trigger.NET
{
    /// <summary>A job the scheduler starts; a new instance for every run.</summary>
    public interface IJob
    {
        void Execute(JobContext context);
    }

    /// <summary>What a run of a job gets: the id it was registered with and its parameter.</summary>
    public class JobContext
    {
        public Guid JobId { get; set; }
        public string Parameter { get; set; }
    }

    /// <summary>
    /// Runs registered jobs at the times their wait source gives, each on a timer.
    /// </summary>
    public class Scheduler : IDisposable
    {
        private readonly Dictionary<Guid, ScheduledJob> _jobs = new Dictionary<Guid, ScheduledJob>();
        private readonly object _lock = new object();

        /// <summary>Registers a job configured by the callback and answers its id.</summary>
        public Guid AddJob<T>(Action<JobConfiguration<T>> configure) where T : IJob, new()
        {
            var configuration = new JobConfiguration<T>();
            configure(configuration);
            return configuration.SetupJob(this);
        }

        /// <summary>Stops and forgets a job; an unknown id throws.</summary>
        public void RemoveJob(Guid jobId)
        {
            lock (_lock)
            {
                ScheduledJob job;
                if (!_jobs.TryGetValue(jobId, out job))
                    throw new KeyNotFoundException("Job " + jobId + " is not registered.");
                _jobs.Remove(jobId);
                job.Dispose();
            }
        }

        internal void Add(Guid jobId, Func<IJob> create, string parameter, IWaitSource waitSource)
        {
            lock (_lock)
            {
                ScheduledJob old;
                if (_jobs.TryGetValue(jobId, out old))
                    old.Dispose();
                var job = new ScheduledJob(jobId, create, parameter, waitSource);
                _jobs[jobId] = job;
                job.ScheduleNext();
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                foreach (var job in _jobs.Values)
                    job.Dispose();
                _jobs.Clear();
            }
        }

        private class ScheduledJob : IDisposable
        {
            private readonly Guid _id;
            private readonly Func<IJob> _create;
            private readonly string _parameter;
            private readonly IEnumerator<IWait> _waits;
            private Timer _timer;
            private bool _disposed;

            public ScheduledJob(Guid id, Func<IJob> create, string parameter, IWaitSource waitSource)
            {
                _id = id;
                _create = create;
                _parameter = parameter;
                _waits = waitSource.GetWaits().GetEnumerator();
            }

            public void ScheduleNext()
            {
                lock (this)
                {
                    if (_disposed || !_waits.MoveNext())
                        return;
                    var due = _waits.Current.Until - DateTimeOffset.Now;
                    if (due < TimeSpan.Zero) due = TimeSpan.Zero;
                    // Timer periods are limited to about 49 days; a later date is reached in steps.
                    var max = TimeSpan.FromDays(40);
                    var until = _waits.Current.Until;
                    _timer?.Dispose();
                    _timer = new Timer(_ => Elapsed(until), null, due > max ? max : due, Timeout.InfiniteTimeSpan);
                }
            }

            private void Elapsed(DateTimeOffset until)
            {
                lock (this)
                {
                    if (_disposed) return;
                    if (until > DateTimeOffset.Now.AddSeconds(1))
                    {
                        var due = until - DateTimeOffset.Now;
                        var max = TimeSpan.FromDays(40);
                        _timer.Change(due > max ? max : due, Timeout.InfiniteTimeSpan);
                        return;
                    }
                }
                try
                {
                    _create().Execute(new JobContext { JobId = _id, Parameter = _parameter });
                }
                finally
                {
                    ScheduleNext();
                }
            }

            public void Dispose()
            {
                lock (this)
                {
                    _disposed = true;
                    _timer?.Dispose();
                    _timer = null;
                }
            }
        }
    }
}

namespace Trigger.NET.FluentAPI
{
    /// <summary>Id and parameter of a job being configured.</summary>
    public class JobSetup
    {
        public Guid JobId { get; set; } = Guid.NewGuid();
        public string Parameter { get; set; }
    }

    /// <summary>Configuration of a job of type T: its setup and when it runs.</summary>
    public class JobConfiguration<T> where T : IJob, new()
    {
        private readonly JobSetup _setup = new JobSetup();
        private IWaitSource _waitSource;

        public JobConfiguration<T> Setup(Action<JobSetup> setup)
        {
            setup(_setup);
            return this;
        }

        public JobConfiguration<T> WithParameter(string parameter)
        {
            _setup.Parameter = parameter;
            return this;
        }

        public JobConfiguration<T> UseCron(string cron)
        {
            _waitSource = new CronWaitSource(cron);
            return this;
        }

        public JobConfiguration<T> UseWaitSource(IWaitSource waitSource)
        {
            _waitSource = waitSource;
            return this;
        }

        /// <summary>Registers the job at the scheduler and answers its id.</summary>
        public Guid SetupJob(Scheduler scheduler)
        {
            if (_waitSource == null)
                throw new InvalidOperationException("The job has no wait source (UseCron or UseWaitSource).");
            scheduler.Add(_setup.JobId, () => new T(), _setup.Parameter, _waitSource);
            return _setup.JobId;
        }
    }
}

namespace Trigger.NET.WaitSources
{
    /// <summary>The points in time a job runs at, one after the other.</summary>
    public interface IWaitSource
    {
        IEnumerable<IWait> GetWaits();
    }

    /// <summary>One wait: until the given time.</summary>
    public interface IWait
    {
        DateTimeOffset Until { get; }
    }

    public class WaitUnitDate : IWait
    {
        public WaitUnitDate(DateTimeOffset date)
        {
            Until = date;
        }

        public DateTimeOffset Until { get; private set; }
    }
}

namespace Trigger.NET.Cron
{
    /// <summary>The occurrences of a crontab expression (five fields), through NCrontab.</summary>
    public class CronWaitSource : IWaitSource
    {
        private readonly NCrontab.CrontabSchedule _schedule;

        public CronWaitSource(string cron)
        {
            _schedule = NCrontab.CrontabSchedule.Parse(cron);
        }

        public IEnumerable<IWait> GetWaits()
        {
            var last = DateTime.Now;
            while (true)
            {
                last = _schedule.GetNextOccurrence(last);
                yield return new WaitUnitDate(new DateTimeOffset(last));
            }
        }
    }
}
