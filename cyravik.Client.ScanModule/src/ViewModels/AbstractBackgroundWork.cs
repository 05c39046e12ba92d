/*
 * Runs a caller-supplied work delegate on a BackgroundWorker as a Caliburn.Micro coroutine result
 * and reports the outcome through callbacks. Execute builds the worker and captures any exception
 * from the work in a local that the completion handler also reads. On completion, that handler
 * schedules either onSuccess or onFail on the UI thread and raises Completed with the captured
 * error. Progress that the work reports through the worker it receives is passed to onProgress.
 */
using Caliburn.Micro;
using Action = System.Action;
using System;
using System.ComponentModel;

namespace cyravik.Client.ScanModule.ViewModels
{
    public class AbstractBackgroundWork : IResult
    {
        private readonly Action<BackgroundWorker> _work;
        private readonly Action _onSuccess;
        private readonly Action<Exception> _onFail;
        private readonly Action<ProgressChangedEventArgs> _onProgress;

        public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

        public AbstractBackgroundWork(Action<BackgroundWorker> work, Action onSuccess, Action<Exception> onFail, Action<ProgressChangedEventArgs> onProgress)
        {
            _work = work;
            _onSuccess = onSuccess;
            _onFail = onFail;
            _onProgress = onProgress;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // This is set only when the work throws, and it decides which callback runs and what
            // Error carries.
            Exception error = null;

            var backgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true
            };

            // Register Event Handlers
            backgroundWorker.DoWork += (s, e) =>
            {
                // The exception is caught here rather than left in the worker's own e.Error, so
                // the captured error is the one that gets reported.
                try
                {
                    _work(s as BackgroundWorker);
                }
                catch (Exception ex) { error = ex; }
                
            };

            backgroundWorker.RunWorkerCompleted += (s, e) =>
            {
                if (error == null && _onSuccess != null)
                    Caliburn.Micro.Execute.OnUIThread(_onSuccess);
                if (error != null && _onFail != null)
                {
                    Caliburn.Micro.Execute.OnUIThread(() => _onFail(error));
                }

                // Completed is raised on success and on failure; Error is null on success, which
                // lets the coroutine runner tell the two apart.
                Completed(this, new ResultCompletionEventArgs { Error = error });
            };

            backgroundWorker.ProgressChanged += (s, e) =>
            {
                _onProgress(e);
            };

            // DoWork runs on a thread-pool thread, so Execute returns without waiting for the work
            // to finish.
            backgroundWorker.RunWorkerAsync();
        }
    }
}
