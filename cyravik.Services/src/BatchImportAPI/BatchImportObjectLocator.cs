using System;
using System.Collections.Generic;
using System.Linq;

using NHibernate;
using NHibernate.Criterion;

using cyravik.Services.Common;

namespace cyravik.Services.BatchImportAPI
{
	using Data.Dal;

	internal class BatchImportObjectLocator : BusinessBase
	{
		private BatchImportEventLogger _batchImportEventLogger = null;
		private BatchImportWorker.ImportOperationMode _importOperationMode;
		private Batchimportsessions _batchImportSession = null;
		private cyravik.Services.Configuration.BusinessObjectTypes _businessObjectTypes = null;

		internal BatchImportObjectLocator(BusinessContext context, Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode importOperationMode) : base(context)
		{
			_batchImportSession = batchImportSession;
			_importOperationMode = importOperationMode;
			_batchImportEventLogger = Business.BatchImportEventLogger(_batchImportSession, _importOperationMode);
		}

		internal Objecttypes CheckObjectType(string strObjectType)
		{
			var lst = Business.ObjectTypes.ObjectTypesDictionary.baseDictionary.Values.Where(x => x.Name.ToUpper() == strObjectType).ToList();
			if (lst != null && lst.Count == 1) return lst[0];
			else return null;
		}

		internal Objecttypes GetObjectTypeForUniqueFieldValue(Dictionary<string, string> dictFieldsAndValues, ref Objects o)
		{
			// get "GLOBALKEYFIELD" defined by user
			string globalKeyFields = Business.Configuration.GetPlainConfigurationValue("SERVER", "IMPORT", "GLOBALKEYFIELD", false);
			IList<Objecttypes> ots;

			if (string.IsNullOrEmpty(globalKeyFields))
			{
				string msg = "Global key field for type 'ALL' not found!";
				_batchImportEventLogger.Error("IMPORT", msg, 0, null, null);
				throw new ApplicationException(msg);
			}

			//Set explicit list of object types that must be checked
			globalKeyFields = globalKeyFields.ToUpper();
			ots = null;
			if (globalKeyFields.StartsWith("OBJ."))
			{
				// We don't have a globalKeyfield, but at least one of the standard system keys; so just run the search for all object types
				ots = Business.ObjectTypes.GetObjectTypes();
			}
			else
			{
				IList<Objecttypedefinition> objTypeDefinitions = Business.CurrentSession.CreateCriteria<Objecttypedefinition>("otd")
					.Add(Restrictions.Eq("otd.Fieldname", globalKeyFields).IgnoreCase())
					.SetCacheable(true).SetCacheMode(CacheMode.Normal)
					.List<Objecttypedefinition>();

				ots = new List<Objecttypes>();
				foreach (Objecttypedefinition otd in objTypeDefinitions)
				{
					ots.Add(otd.Objecttype);
				}
			}

			foreach (Objecttypes ot in ots)
			{
				clsQueryBuilder.BatchImportObjectQueryResult queryResult = FindObject(ot, 0, dictFieldsAndValues);
				if (queryResult != null && queryResult.ResultObject != null)
					return ot;
			}

			return null;

		}

		internal clsQueryBuilder.BatchImportObjectQueryResult FindObject(Objecttypes ot, int parentId, Dictionary<string, string> dictFieldsAndValues)
		{
			clsQueryBuilder.BatchImportObjectQueryResult queryResult = null;

			if (dictFieldsAndValues.ContainsKey("OBJ.OBJECTID"))
			{
				int objectId = Convert.ToInt32(dictFieldsAndValues["OBJ.OBJECTID"]);
				Objects o = RetrieveObject(ot, objectId);
				queryResult = new clsQueryBuilder.BatchImportObjectQueryResult { ResultObject = o, IsNewObject = false, IsDirty = false };
			}
			else if (!string.IsNullOrEmpty(ot.Updatekeyfields))
			{
				clsQueryBuilder queryBuilder = Business.QueryBuilder(ot, _batchImportSession, _importOperationMode);

				string[] delims = { ";", "," };
				string[] keyFields = ot.Updatekeyfields.ToUpper().Split(delims.Select(s => s[0]).ToArray());
				for (int i = 0; i < keyFields.Length; i++)
				{
					if (dictFieldsAndValues.ContainsKey(keyFields[i].ToUpper()))
					{
						string v = keyFields[i];
						string s = dictFieldsAndValues[v.ToUpper()];
						if (string.IsNullOrEmpty(s))
						{
							if (keyFields.Length == 1)
							{
								//Query not possible if first (only) key field is null or empty
								return null;
							}
						}
						else
						{
							string constraintValue = string.Format("\"{0}\"", s);
							queryBuilder.AddConstraintRow(v, constraintValue);
						}
					}
				}

				//Special handling for filebound object types
				if (ot.Updateloctype.HasValue && ot.Updateloctype.Value == 1)
				{
					//Checking-in a file into a document object is different from composite documents.
					//Queries for object attributes, custom attributes can be constrained by parent ID.
					//Not so for file bound documents - these can be updated across documents.
					//No action here.
				}
				else
				{
					if (parentId >= 0)
					{
						//For composite document objects, always add the constraint that the queried object
						//is found within the same parent (document) object. This is used to find the relating
						//page object of a composite document, for example.
						if (ot.Typeidentifier.Equals("D", StringComparison.CurrentCultureIgnoreCase))
						{
							queryBuilder.AddConstraintRow("OBJ.SUBELEMENTOF", parentId.ToString());
						}
						else if (!ot.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase))
						{
							queryBuilder.AddConstraintRow("OBJ.PARENTOBJECT", parentId.ToString());
						}
					}
				}

				if (queryBuilder.HasConstraintItems)
					queryResult = queryBuilder.RunQuery();
			}

			return queryResult;
		}

		private Objects RetrieveObject(Objecttypes ot, int objectID)
		{
			Objects o = Session.Get<Objects>(objectID);

			if (o != null
				&& o.Objecttype == ot.Objecttypeid
				&& o.Systemreference == ActiveUserSession.Systemreference)
			{
				return o;
			}
			else
			{
				return null;
			}
		}

		internal clsQueryBuilder.BatchImportObjectQueryResult FindParent(string locType, string locValue)
		{
			clsQueryBuilder.BatchImportObjectQueryResult bitr = null;
			if (locType.Length == 0 || locValue.Length == 0) return null;

			Objecttypes parentObjType = null;
			var lst = Business.ObjectTypes.ObjectTypesDictionary.baseDictionary.Values.Where(x => x.Name.ToUpper() == locType.ToUpper()).ToList();
			if (lst.Count == 1)
			{
				parentObjType = lst[0];
			}
			else
			{
				string msg = string.Format("Could not find object type \"{0}\"", locType);
				return null;
			}

			if (!string.IsNullOrEmpty(parentObjType.Updatekeyfields))
			{
				string[] delims = { ";", "," };
				string[] keyFields = parentObjType.Updatekeyfields.ToUpper().Split(delims.Select(s => s[0]).ToArray());

				string[] keyValues = null;
				if (keyFields.Length == 1)
				{
					keyValues = new string[] { locValue };
				}
				else
				{
					keyValues = locValue.Split(delims.Select(s => s[0]).ToArray());
				}

				Dictionary<string, string> queryDict = new Dictionary<string, string>();
				for (int i = 0; i < keyFields.Length; i++)
				{
					queryDict.Add(keyFields[i].Trim(), keyValues[i]);
				}

				bitr = FindObject(parentObjType, 0, queryDict);
			}

			return bitr;
		}
	}
}
