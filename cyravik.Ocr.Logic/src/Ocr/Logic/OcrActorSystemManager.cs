/*
 * Keeps one actor system and one JobControlActor in static fields, created by the first
 * constructor call that finds no system, and shares them with every instance. RunProcess sends a
 * start request to the job control actor and blocks until a reply arrives. It then returns a
 * finalize message or throws the error carried by an error message. Disposing any instance stops
 * and clears the shared pair.
 */
using System;
using System.IO;

using Akka.Configuration;
using Akka.Actor;

using Akka.Routing;


namespace cyravik.Ocr.Logic
{
    public class OcrActorSystemManager : IDisposable
    {
        public static ActorSystem _actorSystem;
        private static IActorRef _jobControlActor;

        public OcrActorSystemManager()
        {
            // Only the first construction, or the first after a dispose, creates the system. Later
            // instances reuse it.
            if (_actorSystem == null)
            {
                _actorSystem = ActorSystem.Create("OcrActorSystem");
                var jobControlActorProps = Props.Create<JobControlActor>();
                _jobControlActor = _actorSystem.ActorOf(jobControlActorProps);
            }
        }

        ~OcrActorSystemManager()
        {
            Dispose(false);
        }

        public FinalizeProcessMessage RunProcess(StartProcessMessage startMsg)
        {
            // Wait blocks the calling thread until the Ask task completes with a reply.
            var task = _jobControlActor.Ask(startMsg);
            task.Wait();

            if (task.Result is FinalizeProcessMessage)
            {
                return (task.Result as FinalizeProcessMessage);
            }
            else if (task.Result is ErrorMessage)
            {
                // Throws the exception that the failing actor put into the error message.
                throw (task.Result as ErrorMessage).Error;    
            }
            else
            {
                // Any reply that is neither a finalize nor an error message ends up here.
                throw new ApplicationException("Unknown error in PDF extraction module");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;

        /// <summary>
        /// Stops the shared job control actor and terminates the shared actor system for all
        /// instances, not just this one; the next constructor creates new ones. A finalizer leaves
        /// them alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && _actorSystem != null)
                {
                    if (_jobControlActor != null)
                    {
                        _actorSystem.Stop(_jobControlActor);
                    }
                    _actorSystem.Terminate();
                    _actorSystem = null;
                    _jobControlActor = null;
                }

                _disposed = true;
            }
        }
    }
}
