/*
 * Message-only exception for configuration errors, caught apart from other errors.
 */
using System;

namespace cyravik.AutoProfiler.Logic
{
    public class AutoProfilerConfigurationException : Exception
    {
        public AutoProfilerConfigurationException(string message) : base(message)
        {
        }
    }
}
