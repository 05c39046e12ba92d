/*
 * Exception type that only passes its message to the base Exception constructor.
 */
using System;

namespace cyravik.Services.BackgroundTasks
{
    public class WorkflowActionException : Exception
    {
        public WorkflowActionException(string exceptionMessage) : base(exceptionMessage)
        {

        }
    }
}
