/*
 * Session types for ServiceStack authentication: all three derive from AuthUserSession with only
 * default constructors, and only the standard one adds a property carrying the user's Usersessions
 * record.
 */
using ServiceStack;
using cyravik.Data.Dal;

namespace cyravik.Services.ServerEvents
{
    public class ServiceStackAutoProfilerServiceSession : AuthUserSession
    {
        public ServiceStackAutoProfilerServiceSession() : base() { }
    }

    public class ServiceStackStandardUserSession : AuthUserSession
    {
        public Usersessions ActiveUserSession { get; set; }
        public ServiceStackStandardUserSession() : base() { }
    }
    public class ServiceStackMaintenanceUserSession : AuthUserSession
    {
        public ServiceStackMaintenanceUserSession() : base() { }
    }
}
