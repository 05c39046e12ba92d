/*
 * Moves a list of objects under a new parent. Each object id is write-locked before the move and
 * recorded, the move runs through the object functions business logic in one unit of work at
 * read-uncommitted isolation, and all recorded locks are released in a finally block. The object
 * background task is triggered only after the move succeeds.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using log4net;
using ServiceStack;
using System.Data;

namespace cyravik.Services.ObjectFunctions
{
    public class SetParentService : dvBaseSessionSecuredService
    {
        public object Post(SetParent request)
        {
            var response = new SetParentResponse();
            var lockedIds = new System.Collections.Generic.List<int>();

            try
            {
                if (request.ObjectIds != null)
                {
                    foreach (int objectId in request.ObjectIds)
                    {
                        // An id is recorded only after its lock is taken, so if locking fails
                        // part-way only the ids already locked are released.
                        ObjectBackgroundTask.AddWriteLock(this, objectId);
                        lockedIds.Add(objectId);
                    }
                }

                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    _business.ObjectFunctions.SetParent(this, request.ObjectIds, request.NewParentObject);
                }, IsolationLevel.ReadUncommitted);
            }
            finally
            {
                foreach (int objectId in lockedIds)
                {
                    ObjectBackgroundTask.RemoveWriteLock(objectId);
                }
            }
            // An exception from locking or from the move skips this trigger once the locks are
            // released.
            ObjectBackgroundTask.TriggerObjectBackgroundTask();
            return response;
        }
    }
}
