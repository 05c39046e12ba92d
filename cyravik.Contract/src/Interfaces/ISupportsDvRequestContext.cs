/*
 * Exposes a settable dvRequestContext for types that carry request context.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Interfaces
{
	public interface ISupportsDvRequestContext
	{
		dvRequestContext Context { get; set; }
	}
}
