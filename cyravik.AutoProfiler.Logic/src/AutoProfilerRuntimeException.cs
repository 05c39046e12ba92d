/*
 * Message-only exception that the profile worker catches without logging anything.
 */
using System;


namespace cyravik.AutoProfiler.Logic
{
    public class AutoProfilerRuntimeException : Exception
    {
        public AutoProfilerRuntimeException(string message) : base(message)
        {
        }
    }
}
