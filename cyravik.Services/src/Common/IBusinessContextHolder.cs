/*
 * Single read-only property giving access to a BusinessContext instance.
 */
namespace cyravik.Services.Common
{
    public interface IBusinessContextHolder
    {
        BusinessContext BusinessContext { get; }
    }
}
