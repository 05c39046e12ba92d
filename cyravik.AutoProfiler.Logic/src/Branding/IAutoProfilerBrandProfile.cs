/*
 * Contract each brand-specific profile meets: a string-keyed restriction map and a startup gate
 * with a message.
 */
using System.Collections.Generic;
using cyravik.Contract.Common;

namespace cyravik.AutoProfiler.Logic.Branding;

public interface IAutoProfilerBrandProfile
{
    Dictionary<string, dvRestriction> GetRestrictions();

    bool StartupCheck(out string message);
}
