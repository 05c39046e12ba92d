/*
 * Connects the object model to the system-link add-ons held in
 * StaticObjects.SystemLinkPluginTypes. Each add-on reports the object types it provides, and the
 * methods here pick the add-ons whose provided type matches an object type's internal name after
 * upper-casing both. Stored query filters are turned into QueryParam items, and add-on results
 * become in-memory Objects with negative ids, which are then paged. A single external reference is
 * resolved into a stored Objects row, creating or updating that row, its Externalreferences link,
 * a temporary ACL entry and event-log entries. GetDummyObjectForExternalObject and the
 * GetItemValue helpers convert an add-on's key/value details into object fields and extended
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.SystemLinkPlugin;
using cyravik.Data.Dal;
using s2industries.ZUGFeRD;
using cyravik.Licensing;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.ObjectFunctions;
using Microsoft.Win32;
using System.Collections;
using cyravik.Contract.Dto;
using System.IO;
using System.Linq.Dynamic.Core;

namespace cyravik.Services.Plugins.SystemLinkPlugin
{
    internal class ProviderFunctions : BusinessBase
    {
        public ProviderFunctions(BusinessContext context) : base(context)
        {
                        
        }
                
        /// <summary>
        /// Resolves the query's object type id to its Objecttypes record and passes it to the
        /// overload below, so the answer depends only on the object type and never on the filter
        /// items.
        /// </summary>
        public bool IsSystemLinkQuery(Constr queryDetails)
        {
            QueryParam param = new QueryParam();
            Objecttypes ot = Business.ObjectTypes.GetObjectType(queryDetails.Objecttype);

            return IsSystemLinkQuery(ot);
        }

        /// <summary>
        /// Returns true when at least one registered add-on lists the type's internal name among
        /// its ProvidedTypes, with both sides upper-cased, and false when no add-ons are
        /// registered. An add-on whose GetProviderDescription throws, or whose description is null,
        /// is skipped and does not fail the check. The loop keeps going after a match, so the
        /// description of every add-on is still requested.
        /// </summary>
        public bool IsSystemLinkQuery(Objecttypes ot)
        {
            QueryParam param = new QueryParam();
            param.RequestedType = ot.Internalname.ToUpper();

            bool hit = false;
            if (StaticObjects.SystemLinkPluginTypes != null)
            {
                foreach (var plugin in StaticObjects.SystemLinkPluginTypes.Values)
                {
                    try
                    {
                        ProviderDescriptionParam desc = plugin.GetProviderDescription();
                        if (desc != null)
                        {
                            for (int idx2 = 0; idx2 < desc.ProvidedTypes.Length; idx2++)
                            {
                                bool hitPlugin = desc.ProvidedTypes[idx2].ToUpper() == param.RequestedType.ToUpper();
                                if (hitPlugin == true)
                                {
                                    hit = true;
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
            return hit;
        }

        /// <summary>
        /// Turns the stored filter into add-on query items, asks every add-on that provides the
        /// type for its results, and returns one page of them as unsaved Objects. totalItemCount is
        /// the count of all collected results before paging. Unlike IsSystemLinkQuery, this method
        /// has no try/catch around the add-on calls, so an exception from an add-on reaches the
        /// caller.
        /// </summary>
        public IList<Objects> GetExternalQueryResult(Constr queryDetails, int pageSize, int pageNumber, out int totalItemCount)
        {
            QueryParam param = new QueryParam();
            Objecttypes ot = Business.ObjectTypes.GetObjectType(queryDetails.Objecttype);
            param.RequestedType = ot.Internalname.ToUpper();
            param.QueryDetails = new List<QueryItemParam>();

            // The active session is mapped through AutoMapper to dtoUsersessions and handed to
            // every add-on as CallingUser.
            param.CallingUser = StaticObjects.AutoMapperInstance.Map<Usersessions, dtoUsersessions>(this.ActiveUserSession);

            //Übertrage die Filterdefinition auf den Standard Typ
            foreach (var q in queryDetails.Constritems)
            {
                QueryItemParam item = new QueryItemParam();
                // Only the AND value maps to AND; OR and any other stored value both become OR.
                switch (q.Andor)
                {
                    case (int)AndOrValue.AND:
                        item.FieldConcatenator = QueryItemParam.QueryItemConcatenator.AND;
                        break;
                    case (int)AndOrValue.OR:
                    default:
                        item.FieldConcatenator = QueryItemParam.QueryItemConcatenator.OR;
                        break;
                }

                // The stored field is a definition id. It is resolved to that definition's field
                // name for this object type and upper-cased, and add-ons receive the name in that
                // form.
                item.FieldName = Business.ObjecttypeDefinition.GetFieldNameForObjectTypeDefinitionId(ot, q.Field).ToUpper();

                // The operator text is trimmed before matching, so " >= " maps to GreaterOrEqual.
                // Both "<>" and "!=" mean NotEqual, and an unknown operator such as "LIKE" becomes
                // Equal.
                switch (q.Operator.Trim())
                {
                    case "=":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.Equal;
                        break;
                    case "<>":
                    case "!=":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.NotEqual;
                        break;
                    case ">":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.Greater;
                        break;
                    case ">=":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.GreaterOrEqual;
                        break;
                    case "<":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.Smaller;
                        break;
                    case "<=":
                        item.FieldOperator = QueryItemParam.QueryItemOperator.SmallerOrEqual;
                        break;
                    default:
                        item.FieldOperator = QueryItemParam.QueryItemOperator.Equal;
                        break;
                }
                item.FieldValue = q.Value;

                param.QueryDetails.Add(item);
            }

            //Sammle alle Objekte
            List<Objects> result = new List<Objects>();

            // Starts at -1 and is post-decremented for each result, so results get the ids -1, -2,
            // -3 and so on, in the order the add-ons and their lists are walked. The ids are
            // unique within one call.
            int idx = -1;
            bool hit = false;
            //Call all plugins for collecting objects
            if (StaticObjects.SystemLinkPluginTypes != null)
            {
                foreach (var plugin in StaticObjects.SystemLinkPluginTypes.Values)
                {
                    var desc = plugin.GetProviderDescription();
                    for (int idx2 = 0; idx2 < desc.ProvidedTypes.Length; idx2++)
                    {
                        // hit becomes true once any provided type of any add-on matches. The break
                        // leaves only the inner loop; later add-ons are still asked.
                        bool hitPlugin = desc.ProvidedTypes[idx2].ToUpper() == param.RequestedType.ToUpper();
                        if (hitPlugin == true)
                        {
                            hit = true;
                            var res = plugin.GetResultList(param);
                            foreach (var o in res)
                            {
                                // false means only the OBJ.* details are copied; extended
                                // attributes are not built for list entries.
                                result.Add(GetDummyObjectForExternalObject(o, ot, idx--, false));
                            }
                            break;
                        }
                    }
                }
            }

            // Thrown only when no add-on provides the type. An add-on that provides the type but
            // returns nothing yields an empty page with totalItemCount 0.
            if (!hit)
            {
                var message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession,"GetExternalQueryResult","GetFieldNameForObjectTypeDefinitionId_QueryException", new object[] { param.RequestedType });
                throw new QueryException(this.ActiveUserSession.Userloginname, message);
            }

            //Blättere die Liste durch
            totalItemCount = result.Count;
            // pageNumber counts from zero. With pageSize 10 and 25 results, page 2 gives skip 20
            // and returns 5 items. Page 3 gives skip 30, which is not below 25, so skip resets to
            // 0 and the first 10 items come back instead of an empty page.
            int skip = pageNumber * pageSize;
            if(!(skip < totalItemCount))
                skip = 0;
            return result.Skip(skip).Take(pageSize).ToList();
        }

        /// <summary>
        /// Refreshes a stored object from its add-on. The Externalreferences row for the object's
        /// id and type supplies the external key, which is passed with the object's Systemreference
        /// to GetExternalObjectByReference. Throws ExternalReferenceNotFoundException when no such
        /// row exists. The isNewObject result is discarded here.
        /// </summary>
        public Objects UpdateInternalObjectForId(Objects o, out bool isDirty)
        {
            var objectNumberCriteria = Session.CreateCriteria<Externalreferences>()
                .Add(Restrictions.Eq("Object", o.Objectid))
                .Add(Restrictions.Eq("Objecttype", o.Objecttype));
            // UniqueResult expects at most one matching row; NHibernate throws if several rows
            // match.
            Externalreferences exref = objectNumberCriteria.UniqueResult<Externalreferences>();

            if (exref == null)
            {
                var message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "UpdateInternalObjectForId", "UpdateInternalObjectForId_ExternalReferenceNotFoundException", new object[] { o.Objectid, o.Name });
                throw new ExternalReferenceNotFoundException(this.ActiveUserSession.Userloginname, message);
            }

            Objecttypes ot = Business.ObjectTypes.GetObjectType(o.Objecttype);
            bool isNewObject;
            return GetExternalObjectByReference(o.Systemreference, exref.Externalreference, ot, out isNewObject, out isDirty);
        }

        /// <summary>
        /// Resolves an external key to a stored Objects row. It fetches current data from the
        /// add-on that provides the type and creates or updates the local row. isNewObject is true
        /// when no local row was linked to the key. isDirty is true when the add-on data changed
        /// something, and false whenever no add-on data was obtained.
        /// </summary>
        public Objects GetExternalObjectByReference(int systemReference, string externalReference, Objecttypes ot, out bool isNewObject, out bool isDirty)
        {
            // The subquery selects the ids of objects linked to this system, type and key. The key
            // is compared ignoring case, so "AB-1" finds a row stored as "ab-1".
            var objectNumberCriteria = DetachedCriteria.For<Externalreferences>("ext")
                .Add(Restrictions.Eq("ext.Systemreference", systemReference))
                .Add(Restrictions.Eq("ext.Objecttype", ot.Objecttypeid))
                .Add(Restrictions.Eq("ext.Externalreference", externalReference).IgnoreCase())
                .SetProjection(Projections.Property("ext.Object"));

            var criteriaObjects = Session.CreateCriteria<Objects>("obj")
                .Add(Subqueries.PropertyIn("obj.Objectid", objectNumberCriteria));
            Objects o = criteriaObjects.UniqueResult<Objects>();

            Objects externalObject = null;

            //Versuche ein externes Objekt zu ermitteln
            var param = new ObjectReferenceParam()
            {
                ObjectReference = externalReference,
                RequestedType = ot.Internalname,
                ObjectEntryOnly = false
            };
            bool hit = false;
            //Call all plugins for collecting objects
            if (StaticObjects.SystemLinkPluginTypes != null)
            {
                // As in GetExternalQueryResult, the break ends only the inner loop, so every later
                // add-on that also provides the type is called too. A later successful result
                // replaces externalObject.
                foreach (var plugin in StaticObjects.SystemLinkPluginTypes.Values)
                {
                    var desc = plugin.GetProviderDescription();
                    for (int idx = 0; idx < desc.ProvidedTypes.Length; idx++)
                    {
                        bool hitPlugin = desc.ProvidedTypes[idx].ToUpper() == param.RequestedType.ToUpper();
                        if (hitPlugin == true)
                        {
                            hit = true;
                            // This also catches the type-name check in
                            // GetDummyObjectForExternalObject. A failure is fatal only when there
                            // is no local row to fall back on. With a local row, the failure is
                            // logged as a warning, externalObject stays null, and the stored
                            // object is returned with only its in-memory edit fields changed.
                            try
                            {
                                var ex = plugin.GetObjectByReference(param);
                                // Uses object id 0 and builds a full object, so extended
                                // attributes are available to the copy steps below.
                                externalObject = GetDummyObjectForExternalObject(ex, ot, 0, true);
                            }
                            catch (Exception ex)
                            {
                                var message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "GetExternalObjectByReference", "GetExternalObjectByReference_ObjectNotFoundException", new object[] { externalReference, ot.Name, ot.Objecttypeid });
                                if (o == null)
                                    throw new ObjectNotFoundException(this.ActiveUserSession.Userloginname, message);
                                else
                                    aku.Warn(message.Message, ex);
                            }
                            break;
                        }
                    }
                }
            }

            // hit is true when any add-on in the loops above provides the requested type.
            if (!hit) //Kein Zuordnung zu einem Provider für die gesamte Objektart
            {
                var message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "GetExternalObjectByReference", "GetExternalObjectByReference_ExternalReferenceNotFoundException", new object[] { param.RequestedType });
                throw new ExternalReferenceNotFoundException(this.ActiveUserSession.Userloginname, message);
            }

            // Starts as NewObject and switches to ObjectUpdate when a local row exists. It chooses
            // between save and update and is passed to CopyAdvancedObjectProperties.
            BusinessObjectFunctions.ObjectOperation op = BusinessObjectFunctions.ObjectOperation.NewObject;

            //Wenn das Objekt noch nicht existiert speichere das notwendige
            if (o == null)
            {
                // A new row only gets here with add-on data in externalObject, because an add-on
                // failure without a local row has already thrown above. Parentobject falls back to
                // -1 when the type has no default parent.
                o = new Objects()
                {
                    Createdusername = this.ActiveUserSession.Userloginname,
                    Usercreated = this.ActiveUserSession.User,
                    Datecreated = DateTime.Now,
                    Parentobject = ot.Defaultparent ?? -1,
                    Objecttype = ot.Objecttypeid,
                    Extmetadata = externalReference,
                    Abspath = ".",
                    Otpath = ".",
                    Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                    Systemreference = systemReference,
                    Status = 0, //Bestätigt bestätigt
                };
                isNewObject = true;
            }
            else
            {
                op = BusinessObjectFunctions.ObjectOperation.ObjectUpdate;
                o.Editedusername = this.ActiveUserSession.Userloginname;
                o.Useredited = this.ActiveUserSession.User;
                o.Dateedited = DateTime.Now;
                o.Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance; //Der abs Path kann sich im QueryObjekt verändert haben.
                isNewObject = false;
            }

            // Add-on creator and editor values replace the local stamps only when present. A
            // DateTime.MinValue from an absent OBJ.DATECREATED, or a null Dateedited, fails the >
            // MinValue test and keeps the stamp set above.
            if (externalObject != null)
            {
                //Im externen Objekt können die Felder gesetzt sein.
                //Die Daten überschreiben das vorhandene Objekt
                if (!string.IsNullOrEmpty(externalObject.Createdusername))
                    o.Createdusername = externalObject.Createdusername;
                if (externalObject.Datecreated > DateTime.MinValue)
                    o.Datecreated = externalObject.Datecreated;

                if (!string.IsNullOrEmpty(externalObject.Editedusername))
                    o.Editedusername = externalObject.Editedusername;
                if (externalObject.Dateedited > DateTime.MinValue)
                    o.Dateedited = externalObject.Dateedited;

                isDirty = Business.ObjectFunctions.CopyStandardObjectProperties(externalObject, o);
                // The non-short-circuit | makes all three copy steps run, even after an earlier
                // step has already reported a change.
                isDirty = isDirty | Business.ObjectFunctions.CopyDetailObjectProperties(externalObject, o);
                isDirty = isDirty | Business.ObjectFunctions.CopyAdvancedObjectProperties(op, externalObject, o).IsDirty;

                if (op == BusinessObjectFunctions.ObjectOperation.NewObject)
                {
                    //Neues Objekt in die Datenbank schreiben
                    Session.Save(o);
                    // The flush writes the insert before the event-log entry and the ACL and
                    // reference rows that use o.Objectid. Clear then detaches the tracked entities
                    // from the session.
                    Session.Flush();
                    Session.Clear();

                    String dump = Business.Browsing.GetObjectMetadataDump(o);
                    History.EventLogger.LogEvent(Session, o, 0, dump, "INSERT", this.ActiveUserSession, dvEvent.CreateNewObject);

                    //Schreibe Objektberechtigungen
                    var sec = new Aclsecurity()
                    {
                        Createdusername = this.ActiveUserSession.Userloginname,
                        Datecreated = DateTime.Now,
                        Secobject = o.Objectid,
                        Secrule = (int)SecurityRule.NA,
                        Sectype = (int)dvSecurityType.NewObjectTemporary,
                        Validfrom = DateTime.Now,
                        Validto = DateTime.Now.AddMinutes(5),
                        Secright = (int)AccessRights.CreateFullAccessRights().AccessRight,
                        Secuser = this.ActiveUserSession.User,
                        Usercreated = this.ActiveUserSession.User,
                    };
                    // Saves the temporary grant built above: full rights for the current user,
                    // valid from now for five minutes, typed NewObjectTemporary.
                    Session.Save(sec);

                    //Speichere Referenz zu externen Objekt
                    var exref = new Externalreferences()
                    {
                        Externalreference = externalReference,
                        Object = o.Objectid,
                        Systemreference = systemReference,
                        Objecttype = o.Objecttype
                    };
                    // Links the new object id to the system and external key, so later lookups
                    // through the subquery above find this object.
                    Session.Save(exref);

                    Session.Flush();
                    Session.Clear();
                }
                else //ObjectUpdate, Property Dirty Check
                {
                    // For an existing row the update is always issued, but an UPDATE event is
                    // logged only when a copy step reported a change.
                    Session.Update(o);
                    if (isDirty == true)
                    {
                        string dump = Business.Browsing.GetObjectMetadataDump(o);
                        History.EventLogger.LogEvent(Session, o, 0, dump, "UPDATE", this.ActiveUserSession, dvEvent.EditObjectDetails);
                    }
                }

                //Hier noch die AccessRight der externen Datenbank nach Plugin definition ergänzen
                AccessRights r = new AccessRights(o.AccessRight);
                // Each edit permission is subtracted only when it is set, which leaves the other
                // bits of AccessRight intact. For example, when EditDocument is set, its value is
                // removed and the object comes back without document edit rights. These changes
                // happen after the save or update calls above.
                if (r.EditObjectEntry == true) o.AccessRight -= (int)cyravik.Contract.Common.AccessPermission.EditObjectEntry;
                if (r.EditObjectDetails == true) o.AccessRight -= (int)cyravik.Contract.Common.AccessPermission.EditObjectDetails;
                if (r.EditDocument == true) o.AccessRight -= (int)cyravik.Contract.Common.AccessPermission.EditDocument;
            }
            else
            {
                isDirty = false;
            }

            return o;
        }

        /// <summary>
        /// Builds an unsaved Objects from one add-on result, with the given id, full access rights
        /// and the external key in Extmetadata. Throws ObjecttypeNotFoundException when the
        /// result's type name differs from the expected type, compared ignoring case in the current
        /// culture. Keys starting with "OBJ." set standard fields by exact, case-sensitive match,
        /// and unmatched OBJ keys are ignored. Other keys are treated as attribute names only when
        /// createFullObject is true.
        /// </summary>
        private Objects GetDummyObjectForExternalObject(ExternalObjectParam exo, Objecttypes ot, int dummyObjectId, bool createFullObject)
        {
            Objects retVal = new Objects()
            {
                Objectid = dummyObjectId,
                Objecttype = ot.Objecttypeid,
                AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight,
                Extmetadata = exo.ExternalReference
            };


            if (!exo.ObjectTypeInternalName.Equals(ot.Internalname, StringComparison.CurrentCultureIgnoreCase))
            {
                var message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "GetDummyObjectForExternalObject", "GetDummyObjectForExternalObject_ObjecttypeNotFoundException", new object[] { exo.ObjectTypeInternalName, ot.Name, ot.Objecttypeid });
                throw new ObjecttypeNotFoundException(this.ActiveUserSession.Userloginname, message);
            }

            // The six attribute dictionaries are created only for full objects, because only that
            // path adds to them below.
            if (createFullObject)
            {
                if (retVal.ExBA == null) retVal.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
                if (retVal.ExCA == null) retVal.ExCA = new Dictionary<Objecttypedefinition, Extendedcurrencyattributes>();
                if (retVal.ExDA == null) retVal.ExDA = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
                if (retVal.ExNA == null) retVal.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
                if (retVal.ExSA == null) retVal.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
                if (retVal.ExTA == null) retVal.ExTA = new Dictionary<Objecttypedefinition, Extendedtextattributes>();
            }


            //Übertrage die Daten in das ObjektModel
            foreach (var detail in exo.ObjectDetails)
            {
                if (detail.Key.StartsWith("OBJ."))
                {
                    if (detail.Key.Equals("OBJ.NAME"))
                    {
                        retVal.Name = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.DESCRIPTION"))
                    {
                        retVal.Description = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.DATECREATED"))
                    {
                        // A creation date that is absent or cannot be converted becomes
                        // DateTime.MinValue, which GetExternalObjectByReference treats as not
                        // supplied.
                        retVal.Datecreated = GetItemValueDateTime(detail.Value) ?? DateTime.MinValue;
                    }
                    else if (detail.Key.Equals("OBJ.USERCREATED") || detail.Key.Equals("OBJ.CREATEDUSERNAME"))
                    {
                        retVal.Createdusername = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.DATEEDITED"))
                    {
                        retVal.Dateedited = GetItemValueDateTime(detail.Value);
                    }
                    else if (detail.Key.Equals("OBJ.USEREDITED") || detail.Key.Equals("OBJ.EDITEDUSERNAME"))
                    {
                        retVal.Editedusername = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.DELETEFLAG"))
                    {
                        // A null or unconvertible value falls back to a default. For example,
                        // "abc" makes Convert.ToInt32 throw, GetItemValueNumeric returns null, and
                        // the flag becomes NOTDELETED.
                        retVal.Deleteflag = GetItemValueNumeric(detail.Value) ?? (int)cyravik.Services.Common.dvDeleteFlag.NOTDELETED;
                    }
                    else if (detail.Key.Equals("OBJ.STATUS"))
                    {
                        retVal.Status = GetItemValueNumeric(detail.Value) ?? (int)cyravik.Contract.Common.dvObjectStatus.Default;
                    }
                    else if (detail.Key.Equals("OBJ.CHECKOUTUSER"))
                    {
                        retVal.Checkoutuser = GetItemValueNumeric(detail.Value);
                    }
                    else if (detail.Key.Equals("OBJ.CHECKOUTLOCATION"))
                    {
                        retVal.Checkoutlocation = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.BARCODE"))
                    {
                        retVal.Barcode = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.DOCUMENTTYPE"))
                    {
                        retVal.Documenttype = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.VOUCHERDATE"))
                    {
                        retVal.Voucherdate = GetItemValueDateTime(detail.Value);
                    }
                    else if (detail.Key.Equals("OBJ.VOUCHERTYPE"))
                    {
                        retVal.Vouchertype = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.VOUCHERNUMBER"))
                    {
                        retVal.Vouchernumber = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.EXTERNALVOUCHERNUMBER"))
                    {
                        retVal.Externalvouchernumber = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.TRANSACTIONKEY"))
                    {
                        retVal.Transactionkey = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.TRANSACTIONTYPE"))
                    {
                        retVal.Transactiontype = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.VALIDFROM"))
                    {
                        retVal.Validfrom = GetItemValueDateTime(detail.Value);
                    }
                    else if (detail.Key.Equals("OBJ.VALIDUNTIL"))
                    {
                        retVal.Validuntil = GetItemValueDateTime(detail.Value);
                    }
                    else if (detail.Key.Equals("OBJ.MAILFROM"))
                    {
                        retVal.Mailfrom = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.MAILTO"))
                    {
                        retVal.Mailto = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.MAILCC"))
                    {
                        retVal.Mailcc = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.MAILBCC"))
                    {
                        retVal.Mailbcc = detail.Value as string;
                    }
                    else if (detail.Key.Equals("OBJ.MAILSUBJECT"))
                    {
                        retVal.Mailsubject = detail.Value as string;
                    }
                }
                else
                {
                    if (createFullObject)
                    {
                        // The key is resolved by name to this type's definition. The definition's
                        // field-type table, upper-cased so case does not matter, decides which
                        // attribute dictionary gets the converted value; tables not listed are
                        // skipped.
                        var def = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(ot, detail.Key, false);

                        switch (def.Fieldtype.Table.ToUpper())
                        {
                            case "DWADMIN.EXTENDEDSTRINGATTRIBUTES":
                                var o = GetItemValueString(detail.Value);
                                retVal.ExSA.Add(def, new Extendedstringattributes() { Object = retVal, Objecttypedefinition = def, Value = o });
                                break;
                            case "DWADMIN.EXTENDEDTEXTATTRIBUTES":
                                var to = GetItemValueString(detail.Value);
                                retVal.ExTA.Add(def, new Extendedtextattributes() { Object = retVal, Objecttypedefinition = def, Value = to });
                                break;
                            case "DWADMIN.EXTENDEDBOOLATTRIBUTES":
                                var bo = GetItemValueBool(detail.Value);
                                retVal.ExBA.Add(def, new Extendedboolattributes() { Object = retVal, Objecttypedefinition = def, Value = bo });
                                break;
                            case "DWADMIN.EXTENDEDDATETIMEATTRIBUTES":
                                var da = GetItemValueDateTime(detail.Value);
                                retVal.ExDA.Add(def, new Extendeddatetimeattributes() { Object = retVal, Objecttypedefinition = def, Value = da });
                                break;
                            case "DWADMIN.EXTENDEDNUMERICATTRIBUTES":
                                var no = GetItemValueNumeric(detail.Value);
                                retVal.ExNA.Add(def, new Extendednumericattributes() { Object = retVal, Objecttypedefinition = def, Value = no });
                                break;
                            case "DWADMIN.EXTENDEDCURRENCYATTRIBUTES":
                                // Currency values are stored as double.
                                var co = GetItemValueDouble(detail.Value);
                                retVal.ExCA.Add(def, new Extendedcurrencyattributes() { Object = retVal, Objecttypedefinition = def, Value = co });
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null for null input and otherwise the value's ToString() text, so the number 12
        /// becomes "12".
        /// </summary>
        private string GetItemValueString(object itemValue)
        {
            if (itemValue == null)
                return null;

            return itemValue.ToString();
        }
        /// <summary>
        /// Converts with Convert.ToDateTime, which parses strings using the current culture. Null
        /// input or any conversion failure yields null instead of an exception.
        /// </summary>
        private DateTime? GetItemValueDateTime(object itemValue)
        {
            if (itemValue == null)
                return null;

            try
            {
                var dt = new DateTime?(Convert.ToDateTime(itemValue));
                return dt;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Convert.ToBoolean accepts bool values, the strings "True" and "False" in any case, and
        /// numbers, where non-zero means true. A string such as "1" throws and so yields null.
        /// </summary>
        private bool? GetItemValueBool(object itemValue)
        {
            if (itemValue == null)
                return null;

            try
            {
                var dt = Convert.ToBoolean(itemValue);
                return new bool?(dt);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Convert.ToInt32 rounds fractions to the nearest even integer, so 2.5 gives 2 and 3.5
        /// gives 4. Values outside the int range and text that cannot be parsed yield null.
        /// </summary>
        private int? GetItemValueNumeric(object itemValue)
        {
            if (itemValue == null)
                return null;

            try
            {
                var dt = new int?(Convert.ToInt32(itemValue));
                return dt;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same pattern for double: null or unconvertible input such as "abc" yields
        /// null.
        /// </summary>
        private double? GetItemValueDouble(object itemValue)
        {
            if (itemValue == null)
                return null;

            try
            {
                var dt = new double?(Convert.ToDouble(itemValue));
                return dt;
            }
            catch
            {
                return null;
            }
        }
    }
}
