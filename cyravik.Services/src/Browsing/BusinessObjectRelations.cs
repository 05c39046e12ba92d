/*
 * Uses an HQL query on object relations to return the ids of the source objects whose relations
 * point at a given object.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using cyravik.Services.Common;

namespace cyravik.Services.Browsing
{
	using Data.Dal;
	internal class BusinessObjectRelations : BusinessBase
	{
		internal BusinessObjectRelations(BusinessContext context) : base(context) { }

		internal int[] GetRelatingObjectIds(int relatedObjectId)
		{
			IQuery query = Session.CreateQuery("SELECT objRel.Sourceobject.Objectid FROM Objectrelations objRel WHERE objRel.Relatedobject.Objectid = :relatedObjectId")
				.SetInt32("relatedObjectId", relatedObjectId);
			var lst = query.List<int>();

			// The array is empty when nothing relates to the object; a source with several
			// relations appears once per relation, since there is no DISTINCT.
			return lst.ToArray();
		}
	}
}
