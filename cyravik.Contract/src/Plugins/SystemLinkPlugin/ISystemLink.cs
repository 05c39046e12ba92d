/*
 * Link to an external system: a provider description, a single object lookup by reference, and a
 * list of query results.
 */
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.SystemLinkPlugin
{
	public interface ISystemLink
	{
		ProviderDescriptionParam GetProviderDescription();

		ExternalObjectParam GetObjectByReference(ObjectReferenceParam obj);

		IList<ExternalObjectParam> GetResultList(QueryParam qry);
	}
}
