/*
 * Manages lookup plugins that answer queries for object types whose data lives in an external
 * system, and copies single external records into local Objects rows. Active
 * Lookuppluginconfiguration rows are read from the database on each access and matched to a loaded
 * plugin type by class name. Each is then instantiated, configured from its JSON and kept in the
 * shared StaticObjects.LookupPluginInstances dictionary, keyed by Configurationid. Query paths map
 * the object type's upper-cased internal name and the request's system reference to an active
 * configuration. They translate local constraints and sorts into the plugin's rule format and turn
 * each returned row dictionary into a transient Objects instance. Saving a configuration unloads
 * and reloads its instance, and deleting one unloads it, so the dictionary follows the stored
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Licensing;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using QueryException = cyravik.Contract.Exceptions.QueryException;
using ObjectNotFoundException = cyravik.Contract.Exceptions.ObjectNotFoundException;

namespace cyravik.Services.Plugins.LookupPlugin
{
   /// <summary>
   /// Combines database access through the inherited Session with the process-wide plugin instance
   /// dictionary. The query methods index that dictionary directly, so instances must first be
   /// loaded through LoadAndInitAllLookupPluginConfigurations or a configuration save.
   /// </summary>
   internal class BusinessLookupPluginManagement : BusinessBase
   {
      public BusinessLookupPluginManagement(ISession session) : base(session)
      {
      }

      public BusinessLookupPluginManagement(BusinessContext context) : base(context)
      {
      }

      /// <summary>
      /// Runs a fresh criteria query on every read and returns only rows whose Isactive column
      /// equals 1. A method that reads this property twice issues two queries.
      /// </summary>
      internal List<Lookuppluginconfiguration> ActiveLookupPluginConfigurations
      {
         get
         {
            List<Lookuppluginconfiguration> lookupPluginConfigurationsList = null;
            ICriteria lookupPluginCriterion = Session.CreateCriteria(typeof(Lookuppluginconfiguration));
            lookupPluginCriterion.Add(Restrictions.Eq("Isactive", 1));

            lookupPluginConfigurationsList = lookupPluginCriterion.List<Lookuppluginconfiguration>().ToList();
            return lookupPluginConfigurationsList;
         }

      }

      /// <summary>
      /// Runs the same query without the Isactive filter, so deactivated configurations are
      /// included. Deletion uses it to find a row whatever its state.
      /// </summary>
      internal List<Lookuppluginconfiguration> AllLookupPluginConfigurations {
         get {
            List<Lookuppluginconfiguration> lookupPluginConfigurationsList = null;
            ICriteria lookupPluginCriterion = Session.CreateCriteria(typeof(Lookuppluginconfiguration));

            lookupPluginConfigurationsList = lookupPluginCriterion.List<Lookuppluginconfiguration>().ToList();
            return lookupPluginConfigurationsList;
         }

      }

      /// <summary>
      /// Fills StaticObjects.LookupPluginInstances from the database. Each active row goes through
      /// LoadAndInitLookupPluginConfiguration, whose own try/catch stops a plugin that fails to
      /// instantiate or initialise from halting the rest.
      /// </summary>
      public void LoadAndInitAllLookupPluginConfigurations()
      {
         foreach (Lookuppluginconfiguration lptc in ActiveLookupPluginConfigurations)
         {
            LoadAndInitLookupPluginConfiguration(lptc);
         }
      }

      /// <summary>
      /// Returns true only when the upper-cased internal name equals an active configuration's
      /// Lookuppluginname, ignoring case, and that configuration's Systemreference equals
      /// ValidatedRequestContext.SystemReferenceId. Example: internal name "Articles" becomes
      /// "ARTICLES" and matches a configuration named "articles" for system 4 only when the request
      /// also comes from system 4.
      /// </summary>
      public bool IsLookupPluginQuery(Objecttypes ot)
      {
         bool isLookupPluginQuery = false;
         string LookupName = ot.Internalname.ToUpper();
         if (!LookupName.IsNullOrEmpty() && ActiveLookupPluginConfigurations.Exists(lp => lp.Lookuppluginname.EqualsIgnoreCase(LookupName) && lp.Systemreference == ValidatedRequestContext.SystemReferenceId))
         {
            isLookupPluginQuery = true;
         }
         return isLookupPluginQuery;
      }

      public bool IsLookupPluginQuery(Constr queryDetails)
      {
         // Resolves the constraint's Objecttype id to its Objecttypes row and hands it to the
         // overload above.
         Objecttypes ot = Business.ObjectTypes.GetObjectType(queryDetails.Objecttype);
         return IsLookupPluginQuery(ot);
      }

      /// <summary>
      /// Creates one plugin instance for one configuration row and registers it under the row's
      /// Configurationid. The order of steps matters. Stored values are first pushed into the
      /// attributed properties, then LookupPluginHost is set, then the instance is added to the
      /// shared dictionary. Only after a successful add is Init called, with the values, the field
      /// settings and a DTO enriched with the system's alias and name.
      /// </summary>
      private void LoadAndInitLookupPluginConfiguration(Lookuppluginconfiguration opc)
      {
         // Holds the available plugin types. It is searched by the class name stored on each
         // value, not by its key.
         Dictionary<string, LoadedLookupPlugin> lookupPluginTypes = StaticObjects.LookupPluginTypes;
         LoadedLookupPlugin currentLoadedLookupPlugin;
         List<LookupPluginConfigurationValue> lookupPluginConfiguration = new List<LookupPluginConfigurationValue>();
         List<LookupPluginFieldConfiguration> lookupPluginFieldConfiguration = new List<LookupPluginFieldConfiguration>();
         
         // Without the license flag the row is not loaded at all. Instead, the else branch sets it
         // inactive and updates it in Session, so later reads of ActiveLookupPluginConfigurations
         // skip it.
         if (LicenseChecker.ActiveLookupProvider)
         {
            // Creates the shared concurrent dictionary on first use, so the first load or unload
            // does not run into a null.
            if (StaticObjects.LookupPluginInstances == null)
            {
               StaticObjects.LookupPluginInstances = new System.Collections.Concurrent.ConcurrentDictionary<int, ILookupPlugin>();
            }

            try
            {
               // First throws when no loaded type has a matching class name (compared ignoring
               // case). The outer catch logs that error, and the configuration stays unloaded.
               currentLoadedLookupPlugin = lookupPluginTypes.Where(x => x.Value.LookupPluginClassName.Equals(opc.Lookuppluginclass, StringComparison.CurrentCultureIgnoreCase)).First().Value;

               //Get configuration from json
               if (!String.IsNullOrEmpty(opc.Configuration))
               {
                  // The JSON is parsed twice, once for Values and once for Fields. An empty
                  // Configuration leaves both lists empty, so the plugin is initialised with no
                  // values.
                  lookupPluginConfiguration = opc.Configuration.FromJson<LookupPluginConfig>().Values;
                  lookupPluginFieldConfiguration = opc.Configuration.FromJson<LookupPluginConfig>().Fields;
               }

               // Activator.CreateInstance needs a public parameterless constructor on the plugin
               // type.
               ILookupPlugin instance = (ILookupPlugin)Activator.CreateInstance(currentLoadedLookupPlugin.LookupPluginType);
               ParseConfigurationToModul(instance, lookupPluginConfiguration);
               instance.LookupPluginHost = new LookupPluginHost(opc);

               // TryAdd returns false when the Configurationid is already registered. The new
               // instance is then dropped without Init and the existing one keeps running, which
               // is why the edit path of SetLookupPluginConfiguration unloads before it reloads.
               bool addSuccess = StaticObjects.LookupPluginInstances.TryAdd(opc.Configurationid, instance);
               if (addSuccess)
               {
                  aku.InfoFormat("Successfully instantiated Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid);
                  try
                  {
                     // Init receives a mapped DTO rather than the entity. Alias and name are
                     // looked up in RegisteredSystemsList by Systemreference, and an unknown
                     // reference throws into the catch below.
                     dtoLookuppluginconfiguration dtoOpc = StaticObjects.AutoMapperInstance.Map<Lookuppluginconfiguration, dtoLookuppluginconfiguration>(opc);
                     UserManagement.BusinessRegisteredSystemsManagement bRegSys = new UserManagement.BusinessRegisteredSystemsManagement(Session);
                     dtoOpc.Systemalias = bRegSys.RegisteredSystemsList[dtoOpc.Systemreference].Systemalias;
                     dtoOpc.Systemname = bRegSys.RegisteredSystemsList[dtoOpc.Systemreference].Systemname;
                     instance.Init(new LookupPluginConfig { Values = lookupPluginConfiguration,Fields = lookupPluginFieldConfiguration}, dtoOpc);
                     aku.InfoFormat("Successfully initialized Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid);
                  }
                  catch (Exception exInit)
                  {
                     // A failure in Init is only logged; the instance added above remains in
                     // LookupPluginInstances.
                     aku.Error(string.Format("Error while initialising Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid), exInit);
                  }
               }
               else
               {
                  aku.Debug(String.Format("Error while adding instance of Lookup plugin {0} with configurationid {1} to instance list", opc.Lookuppluginclass, opc.Configurationid));
               }
            }
            catch (Exception ex)
            {
               aku.Error(string.Format("Could not create instance of Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid), ex);
            }
         }
         else
         {
            //this system can no longer use the lookup provider plugin - deactivate lookup
            aku.ErrorFormat("There is no valid lookup plugin license to run lookup {0}.", opc.Lookuppluginname);
            opc.Isactive = 0;
            Session.Update(opc);
         }
      }

      /// <summary>
      /// Removes the instance registered under the configuration's Configurationid and calls UnInit
      /// on it. When nothing is registered under that id, only a debug message is written, so
      /// unloading a configuration that was never loaded does not throw.
      /// </summary>
      private void UnloadLookupPluginConfiguration(Lookuppluginconfiguration opc)
      {
         Dictionary<string, LoadedLookupPlugin> lookupPLuginTypes = StaticObjects.LookupPluginTypes;

         if (StaticObjects.LookupPluginInstances == null)
         {
            StaticObjects.LookupPluginInstances = new System.Collections.Concurrent.ConcurrentDictionary<int, ILookupPlugin>();
         }

         try
         {
            ILookupPlugin instance = null;

            if (StaticObjects.LookupPluginInstances.TryRemove(opc.Configurationid, out instance))
            {
               try
               {
                  // UnInit runs after removal, so even if it throws, the id is already free and a
                  // later load can register a new instance under it.
                  instance.UnInit();
                  aku.DebugFormat("Successfully removed Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid);
               }
               catch (Exception exUnInit)
               {
                  aku.Error(string.Format("Error while uninitialising Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid), exUnInit);
               }
            }
            else
            {
               aku.Debug(String.Format("Error while getting instance of Lookup plugin {0} with configurationid {1} from instance list", opc.Lookuppluginclass, opc.Configurationid));
            }
         }
         catch (Exception ex)
         {
            aku.Error(string.Format("Could not remove instance of Lookup plugin {0} with configurationid {1}", opc.Lookuppluginclass, opc.Configurationid), ex);
         }
      }

      /// <summary>
      /// Copies stored configuration values into the plugin's public properties that carry the
      /// LookupPluginConfigurationValue attribute. Each attribute's FieldName is matched, ignoring
      /// case, against the stored values. The value's FieldType letter then chooses the member
      /// assigned: B FieldValueBool, C FieldValueCurrency, D FieldValueDateTime, N
      /// FieldValueNumeric, anything else FieldValueString. A property with no matching stored
      /// value keeps its default.
      /// </summary>
      private void ParseConfigurationToModul(ILookupPlugin ilp, List<LookupPluginConfigurationValue> config)
      {
         var props = ilp.GetType().GetProperties().Where(prop => prop.IsDefined(typeof(LookupPluginConfigurationValue), false));
         foreach (var prop in props)
         {
            var amCfgAttr = (LookupPluginConfigurationValue[])prop.GetCustomAttributes(typeof(LookupPluginConfigurationValue), false);
            // Only a property with exactly one attribute of this kind is filled.
            if (amCfgAttr != null && amCfgAttr.Length == 1)
            {
               var conf = config.Where(p => p.FieldName.Equals(amCfgAttr[0].FieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

               if (conf != null)
               {
                  // Upper-casing lets lowercase letters work too, e.g. "n" selects
                  // FieldValueNumeric.
                  switch (conf.FieldType.ToUpper())
                  {
                     case "B":
                        // PropertyInfo.SetValue throws when the chosen value doesn't fit the
                        // property's type. That exception leaves this method and is caught by the
                        // load method's outer catch.
                        prop.SetValue(ilp, conf.FieldValueBool);
                        break;
                     case "C":
                        prop.SetValue(ilp, conf.FieldValueCurrency);
                        break;
                     case "D":
                        prop.SetValue(ilp, conf.FieldValueDateTime);
                        break;
                     case "N":
                        prop.SetValue(ilp, conf.FieldValueNumeric);
                        break;
                     case "S":
                     default:
                        prop.SetValue(ilp, conf.FieldValueString);
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Lists the configuration fields a plugin class accepts by returning the attribute instances
      /// found on its properties, for use as an empty template. The class name is matched ignoring
      /// case, and First throws InvalidOperationException when no loaded type matches.
      /// </summary>
      internal List<LookupPluginConfigurationValue> GetEmptyLookupPluginConfiguration(string lookupPluginClass)
      {
         Dictionary<string, LoadedLookupPlugin> lookupPluginTypes = StaticObjects.LookupPluginTypes;
         LoadedLookupPlugin currentLoadedLookupPlugin = lookupPluginTypes.Where(x => x.Value.LookupPluginClassName.EqualsIgnoreCase(lookupPluginClass)).First().Value;
         var lookupPluginProps = new List<LookupPluginConfigurationValue>();

         var props = currentLoadedLookupPlugin.LookupPluginType.GetProperties().Where(prop => prop.IsDefined(typeof(LookupPluginConfigurationValue), false));
         foreach (var prop in props)
         {
            var pluginCfgAttr = (LookupPluginConfigurationValue[])prop.GetCustomAttributes(typeof(LookupPluginConfigurationValue), false);
            if (pluginCfgAttr != null && pluginCfgAttr.Length == 1)
            {
               lookupPluginProps.Add(pluginCfgAttr[0]);
            }
         }

         return lookupPluginProps;
      }

      /// <summary>
      /// Runs a paged query against the active plugin named by request.LookupName for the current
      /// system. The existence check throws LookupPluginNotFoundException outside the try, so that
      /// error reaches the caller unchanged. Any failure after it is logged with details and
      /// replaced by a LookupPluginRequestFailedException naming only the lookup; this covers a
      /// missing instance and errors from the plugin itself. The plugin is asked for the total
      /// count, then the column data, then the rows.
      /// </summary>
      internal IList<Dictionary<string, object>> GetLookupPluginResultSet(GetLookupPluginResultSet request, out IList<dvObjectProperty> columnData, out int totalItemCount)
      {
         if (request.LookupName.IsNullOrEmpty() || !ActiveLookupPluginConfigurations.Exists(lp => lp.Lookuppluginname.EqualsIgnoreCase(request.LookupName) && lp.Systemreference == ValidatedRequestContext.SystemReferenceId))
         {
            throw GetException<LookupPluginNotFoundException>("GetLookupPluginResultSet", null);
         }

         Lookuppluginconfiguration lpc;
         ILookupPlugin instance;
         IList<Dictionary<string, object>> result;
         try
         {
            // This reads ActiveLookupPluginConfigurations from the database again. Because the
            // instance dictionary is indexed directly, an active configuration that was never
            // loaded throws KeyNotFoundException, which the catch converts.
            lpc = ActiveLookupPluginConfigurations.FirstOrDefault(lp => lp.Lookuppluginname.EqualsIgnoreCase(request.LookupName) && lp.Systemreference == ValidatedRequestContext.SystemReferenceId);
            instance = StaticObjects.LookupPluginInstances[lpc.Configurationid];
            totalItemCount = instance.GetTotalItemCount(request, ActiveUserSession);
            columnData = instance.GetColumnData();
            result = instance.GetLookupPluginResultSet(request, ActiveUserSession);
         }
         catch (Exception ex)
         {
            aku.ErrorFormat("Error running query for lookup plugin {0}. Details:{1}", request.LookupName, ex);
            throw GetException<LookupPluginRequestFailedException>("GetLookupPluginResultSet", "", request.LookupName);
         }

         return result;
      }

      /// <summary>
      /// Runs a normal object query through a lookup plugin. It resolves the lookup name from the
      /// object type and converts sort and constraints against the plugin's column data. It then
      /// runs the paged query and wraps each returned row as a lightweight Objects instance.
      /// totalItemCount comes from the plugin and stays 0 if the query never runs.
      /// </summary>
      internal IList<Data.Dal.Objects> GetExternalQueryResult(Constr constr, List<dvSort> sortConditions, int pageSize, int pageNumber, out int totalItemCount)
      {
         totalItemCount = 0;
         // Rows get decreasing negative ids, so each wrapped row has its own Objectid; three rows
         // get -1, -2 and -3.
         int dummyObjectId = -1;
         IList<Data.Dal.Objects> result = new List<Data.Dal.Objects>();
         IList<dvObjectProperty> columnData = new List<dvObjectProperty>();

         Objecttypes ot = null;
         string LookupName = "";
         try
         {
            // Any failure while resolving the object type or upper-casing its internal name is
            // reported as ObjecttypeNotFoundException through Throw.
            ot = Business.ObjectTypes.GetObjectType(constr.Objecttype);
            LookupName = ot.Internalname.ToUpper();
         }
         catch (Exception)
         {
            aku.ErrorFormat("Could not find lookup plugin for objecttype {0} for external lookup.", constr.Objecttype);
            Throw<ObjecttypeNotFoundException>("GetExternalQueryResult", null, constr.Objecttype);
         }

         if (!LookupName.IsNullOrEmpty() && ActiveLookupPluginConfigurations.Exists(lp => lp.Lookuppluginname.EqualsIgnoreCase(LookupName) && lp.Systemreference == ValidatedRequestContext.SystemReferenceId))
         {
            try
            {
               // Column data is fetched first because both converters need the plugin's field
               // names. The out parameter of GetLookupPluginResultSet then replaces it with the
               // list returned during the query.
               columnData = GetColumnData(LookupName);
               var lookupPluginResult = GetLookupPluginResultSet(new GetLookupPluginResultSet
               {
                  PageNumber = pageNumber,
                  PageSize = pageSize,
                  ResultSortConditions = ConvertSortConditions(columnData, sortConditions),
                  QueryDetails = ConvertConstr(columnData, constr),
                  LookupName = LookupName
               }, out columnData, out totalItemCount);
               foreach (var entry in lookupPluginResult)
               {
                  // Post-decrement passes -1 for the first row and -2 for the next.
                  // createFullObject false keeps only the OBJ. standard fields.
                  result.Add(GetDummyObjectForExternalObject(entry, ot, dummyObjectId--, false));
               }
            }
            catch (QueryException qEx)
            {
               // ConvertConstr throws a QueryException whose message is "FIELD NOT FOUND:"
               // followed by the field name. The part after the colon is bracketed and appended to
               // the lookup name, so "FIELD NOT FOUND:PRICE" with lookup ARTICLES puts
               // ARTICLES[PRICE] into the user message.
               string specialMessage = "";
               if (qEx.LocalizedServerMessage.Message.StartsWith("FIELD NOT FOUND"))
               {
                  specialMessage = "[" + qEx.LocalizedServerMessage.Message.Split(':')[1] + "]";
               }
               //throw a new query exception because we do not want the (full) inner lookup exception to be sent back to client.
               var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetExternalQueryResult", "GetFieldNameForObjectTypeDefinitionId_QueryException", LookupName + specialMessage);
               throw new QueryException(ActiveUserSession.Userloginname, lsm);
            }
         }
         else
         {
            aku.ErrorFormat("Could not find lookup plugin for objecttype {0}.", constr.Objecttype);
            Throw<LookupPluginNotFoundException>("GetExternalQueryResult", null, constr.Objecttype);
         }

         return result;
      }

      /// <summary>
      /// Returns the plugin's column list for the named lookup in the current system. A missing
      /// configuration or instance, or a plugin error, is logged and rethrown as
      /// LookupPluginRequestFailedException with a localized message.
      /// </summary>
      internal IList<dvObjectProperty> GetColumnData(string lookupName)
      {
         Lookuppluginconfiguration lpc;
         ILookupPlugin instance;
         IList<dvObjectProperty> result;
         try
         {
            lpc = ActiveLookupPluginConfigurations.FirstOrDefault(lp => lp.Lookuppluginname.EqualsIgnoreCase(lookupName) && lp.Systemreference == ValidatedRequestContext.SystemReferenceId);
            instance = StaticObjects.LookupPluginInstances[lpc.Configurationid];
            result = instance.GetColumnData();
         }
         catch (Exception ex)
         {
            aku.ErrorFormat("Error running GetColumnData for lookup plugin {0}. Details:{1}", lookupName, ex);
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetColumnData", "GetColumnData_LookupPluginRequestFailed", lookupName);
            throw new LookupPluginRequestFailedException(ActiveUserSession.Userloginname, lsm);
         }
         return result;
      }

      /// <summary>
      /// Negative ids stand for standard fields and are cast to dvStandardField to get their string
      /// name. Zero and positive ids are looked up as object type definitions, and their Fieldname
      /// is returned.
      /// </summary>
      private String GetFieldNameByObjecttypeDefinitionId(int objectTypeDefinitionId)
      {
         if (objectTypeDefinitionId < 0)
         {
            return ((dvStandardField) objectTypeDefinitionId).GetStringValue();
         }
         else
         {
            return Business.ObjecttypeDefinition.GetObjectTypeDefinitionById(objectTypeDefinitionId).Fieldname;
         }
      }

      /// <summary>
      /// Builds one Expression rule element from a constraint item. The item's field id is turned
      /// into a name, which must match one of the plugin's columns ignoring case. The element uses
      /// the plugin's own spelling of that name, the item's operator and its single value. An
      /// unmatched field throws the QueryException that GetExternalQueryResult recognises by its
      /// FIELD NOT FOUND prefix.
      /// </summary>
      private dvExtendedRuleElement GetExpressionRuleElement(IList<dvObjectProperty> columnData, Constritems ci)
      {
         dvExtendedRuleElement expressionRuleElement = new dvExtendedRuleElement();
         //Get right static value from dvStandardField if standardfield
         dvObjectProperty columnElement = columnData.FirstOrDefault(cd => cd.FieldName.EqualsIgnoreCase(GetFieldNameByObjecttypeDefinitionId(ci.Field)));
         if (columnElement != null)
         {
            expressionRuleElement.RuleElementType = dvExtendedRuleElementType.Expression;
            expressionRuleElement.Operator = ci.Operator;
            expressionRuleElement.Values = new List<string>() { ci.Value };
            expressionRuleElement.Field = columnElement.FieldName;
         }
         else
         {
            throw new QueryException("system", new LocalizedServerMessage { Message = "FIELD NOT FOUND:" + GetFieldNameByObjecttypeDefinitionId(ci.Field), Method = "GetExpressionRuleElement" });
         }

         return expressionRuleElement;
      }

      /// <summary>
      /// Turns the flat constraint list into an AND element whose sub-items are single expressions
      /// or OR groups. Items are walked from last to first and each is inserted at position 0, so
      /// the original order survives. An item whose Andor is not 0 opens or extends an OR group,
      /// and the next earlier item with Andor 0 joins that group and closes it. Example: A(0),
      /// B(1), C(0) gives AND(OR(A, B), C), because C is added, B opens the group, and A joins it
      /// before the group goes in ahead of C.
      /// </summary>
      private dvExtendedRuleElement ConvertConstr(IList<dvObjectProperty> columnData, Constr constr)
      {
         dvExtendedRuleElement result = new dvExtendedRuleElement { RuleElementType = dvExtendedRuleElementType.AND, SubItems = new List<dvExtendedRuleElement>() };
         dvExtendedRuleElement expressionRule = null;
         dvExtendedRuleElement subOrRule = null;
         for (int i = constr.Constritems.Count() - 1; i >= 0; i--)
         {
            var item = constr.Constritems[i];
            expressionRule = GetExpressionRuleElement(columnData, item);

            if (item.Andor == 0) //And
            {
               if (subOrRule == null)
               {
                  result.SubItems.Insert(0, expressionRule);
               }
               else
               {
                  subOrRule.SubItems.Insert(0, expressionRule);
                  result.SubItems.Insert(0, subOrRule);
                  subOrRule = null;
               }
            }
            else //Or
            {
               if (subOrRule == null)
               {
                  subOrRule = new dvExtendedRuleElement { RuleElementType = dvExtendedRuleElementType.OR, SubItems = new List<dvExtendedRuleElement>() };
                  subOrRule.SubItems.Insert(0, expressionRule);
               }
               else
               {
                  subOrRule.SubItems.Insert(0, expressionRule);
               }
            }
         }

         // An OR group still open after the loop means the first item itself had Andor not 0, so
         // the group goes to the front; B(1), C(0) yields AND(OR(B), C).
         if (subOrRule != null)
         {
            result.SubItems.Insert(0, subOrRule);
            subOrRule = null;
         }
         return result;
      }

      /// <summary>
      /// Maps each sort property's string name, ignoring case, to the plugin column of the same
      /// name and keeps that column's FieldId with the sort order. A sort on a field the plugin
      /// doesn't expose is dropped with a warning instead of failing, and a null list gives an
      /// empty one.
      /// </summary>
      private List<dvLookupSort> ConvertSortConditions(IList<dvObjectProperty> columnData, List<dvSort> sortConditions)
      {
         List<dvLookupSort> lookupSortConditions = new List<dvLookupSort>();
         if (sortConditions != null)
         {
            foreach (var sort in sortConditions)
            {
               //Get right static value from dvStandardField if standardfield
               dvObjectProperty columnElement = columnData.FirstOrDefault(cd => cd.FieldName.EqualsIgnoreCase(sort.SortProperty.GetStringValue()));
               if (columnElement != null)
               {
                  dvLookupSort ls = new dvLookupSort { FieldId = columnElement.FieldId, SortOrder = sort.SortOrder };
                  lookupSortConditions.Add(ls);
               }
               else
               {
                  aku.WarnFormat("Could not convert standardfield {0} for lookup context", sort.SortProperty.GetStringValue());
               }
            }
         }
         return lookupSortConditions;
      }

      /// <summary>
      /// Refreshes a stored object from its lookup plugin. The Externalreferences row for the
      /// object's id and type supplies the external key, which is fetched again through
      /// GetExternalObjectByReference with the object's own system reference. UniqueResult throws
      /// if more than one row matches, and no row raises ExternalReferenceNotFoundException. The
      /// isNewObject result is discarded.
      /// </summary>
      public Objects UpdateInternalObjectForId(Objects o, out bool isDirty)
      {
         ICriteria externalReferenceCriterion = Session.CreateCriteria<Externalreferences>().Add(Restrictions.Eq("Object", o.Objectid)).Add(Restrictions.Eq("Objecttype", o.Objecttype));
         Externalreferences ext = externalReferenceCriterion.UniqueResult<Externalreferences>();
         if (ext == null)
         {
           var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "UpdateInternalObjectForId", "UpdateInternalObjectForId_ExternalReferenceNotFoundException", o.Objectid, o.Name);
            throw new ExternalReferenceNotFoundException(ActiveUserSession.Userloginname, lsm);
         }

         Objecttypes ot = Business.ObjectTypes.GetObjectType(o.Objecttype);
         return GetExternalObjectByReference(o.Systemreference, ext.Externalreference, ot, out bool isNewObject, out isDirty);
      }

      /// <summary>
      /// Fetches one external record by its key and stores it as a local Objects row, creating the
      /// row on first sight and updating it on later calls. The local row is found through
      /// Externalreferences by system, object type and reference, with the reference compared
      /// ignoring case. If the plugin lookup fails, an existing row is still returned with isDirty
      /// false and only a warning is logged. If no row exists yet, the failure raises
      /// ObjectNotFoundException.
      /// </summary>
      public Objects GetExternalObjectByReference(int systemReference, string externalReference, Objecttypes ot, out bool isNewObject, out bool isDirty)
      {
         //get object from db with externalref and systemreference
         DetachedCriteria dcExternalReferences = DetachedCriteria.For<Externalreferences>("ext")
             .Add(Restrictions.Eq("ext.Systemreference", systemReference))
             .Add(Restrictions.Eq("ext.Objecttype", ot.Objecttypeid))
             .Add(Restrictions.Eq("ext.Externalreference", externalReference).IgnoreCase())
             .SetProjection(Projections.Property("ext.Object"));

         // The subquery yields the Object ids of matching Externalreferences rows. UniqueResult
         // throws if the reference maps to more than one object.
         ICriteria dbObjectCriteria = Session.CreateCriteria<Objects>("obj").Add(Subqueries.PropertyIn("obj.Objectid", dcExternalReferences));
         Objects dbObject = dbObjectCriteria.UniqueResult<Objects>();
         Objects lookupObject = null;

         //Get external object
         
         string LookupName = ot.Internalname.ToUpper();
         // Starts as NewObject and switches to ObjectUpdate once an existing row is found. It
         // drives both the advanced property copy and the choice between saving and updating.
         var objectOperation = cyravik.Services.ObjectFunctions.BusinessObjectFunctions.ObjectOperation.NewObject;
         try
         {
            // The configuration here is chosen by the systemReference argument, not by the request
            // context that the query methods use.
            Lookuppluginconfiguration lpc = ActiveLookupPluginConfigurations.FirstOrDefault(lp => lp.Lookuppluginname.EqualsIgnoreCase(LookupName) && lp.Systemreference == systemReference);
            
            if (lpc != null) //Is a external lookup plugin objecttype
            {
               ILookupPlugin instance = StaticObjects.LookupPluginInstances[lpc.Configurationid];
               var externalObject = instance.GetObjectByReference(externalReference, ActiveUserSession);
               // Dummy id 0 is passed with createFullObject true, so extended attributes are
               // filled as well.
               lookupObject = GetDummyObjectForExternalObject(externalObject, ot, 0, true);
            }
            else
            {
               var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetExternalObjectByReference", "GetExternalObjectByReference_ExternalReferenceNotFoundException", LookupName);
               throw new ExternalReferenceNotFoundException(ActiveUserSession.Userloginname, lsm);
            }
         }
         catch (Exception ex)
         {
            //Do not throw exception in case the object is already in db and only the lookupplugin has a problem (mainly for auto update on asset version check)
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetExternalObjectByReference", "GetExternalObjectByReference_ObjectNotFoundException", externalReference, $"{ot.Name}[{LookupName}]", ot.Objecttypeid);
            if (dbObject == null)
            {
               throw new ObjectNotFoundException(ActiveUserSession.Userloginname, lsm);
            }
            else
            {
               aku.Warn(lsm.Message, ex);
            }

         }

         //check if object already exists in db
         if (dbObject == null)
         {
            //does not exist - fill with dummy object
            dbObject = new Objects
            {
               Createdusername = ActiveUserSession.Userloginname,
               Usercreated = ActiveUserSession.User,
               Datecreated = DateTime.Now,
               Parentobject = (ot.Defaultparent == null ? -1 : (int)ot.Defaultparent),
               Objecttype = ot.Objecttypeid,
               Extmetadata = externalReference,
               Abspath = ".",
               Otpath = ".",
               Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
               Systemreference = systemReference,
               Status = (int)cyravik.Contract.Common.dvObjectStatus.Default
            };
            // The new row exists only in memory at this point and is saved further down. Its
            // Extmetadata holds the external reference, and Parentobject is -1 when the object
            // type has no default parent.
            isNewObject = true;
         }
         else
         {
            //exists - update edit information
            objectOperation = cyravik.Services.ObjectFunctions.BusinessObjectFunctions.ObjectOperation.ObjectUpdate;
            // These edit stamps are set before the copy, so values from the lookup below can
            // override them.
            dbObject.Editedusername = ActiveUserSession.Userloginname;
            dbObject.Useredited = ActiveUserSession.User;
            dbObject.Dateedited = DateTime.Now;
            dbObject.Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance;
            isNewObject = false;
         }

         //copy properties from external object to db object
         if (lookupObject != null)
         {
            //Standard attributes
            if (!string.IsNullOrEmpty(lookupObject.Createdusername)) dbObject.Createdusername = lookupObject.Createdusername;
            // Lookup dates override only when they are set. Datecreated is MinValue when the entry
            // had no usable OBJ.DATECREATED, and a null Dateedited compares false against
            // MinValue.
            if (lookupObject.Datecreated > DateTime.MinValue) dbObject.Datecreated = lookupObject.Datecreated;
            if (!string.IsNullOrEmpty(lookupObject.Editedusername)) dbObject.Editedusername = lookupObject.Editedusername;
            if (lookupObject.Dateedited > DateTime.MinValue) dbObject.Dateedited = lookupObject.Dateedited;

            // The non-short-circuit | makes all three copy methods run even after isDirty is
            // already true. With || a changed standard property would skip copying the detail and
            // advanced properties.
            isDirty = Business.ObjectFunctions.CopyStandardObjectProperties(lookupObject, dbObject);
            isDirty = isDirty | Business.ObjectFunctions.CopyDetailObjectProperties(lookupObject, dbObject);
            isDirty = isDirty | Business.ObjectFunctions.CopyAdvancedObjectProperties(objectOperation, lookupObject, dbObject).IsDirty;

            //save/update object in session
            if (objectOperation == cyravik.Services.ObjectFunctions.BusinessObjectFunctions.ObjectOperation.NewObject)
            {
               // Flush writes the new row before the event log and the two entries below use
               // dbObject.Objectid. Clear then detaches everything from Session.
               Session.Save(dbObject);
               Session.Flush();
               Session.Clear();
               string objectEventDump = Business.Browsing.GetObjectMetadataDump(dbObject);
               History.EventLogger.LogEvent(Session, dbObject, 0, objectEventDump, "INSERT", ActiveUserSession, dvEvent.CreateNewObject);
               //add acl entries so that the created user can access the object for 5 min
               Aclsecurity secEntry = new Aclsecurity
               {
                  Createdusername = ActiveUserSession.Userloginname,
                  Datecreated = DateTime.Now,
                  Secobject = dbObject.Objectid,
                  Secrule = (int)SecurityRule.NA,
                  Sectype = (int)dvSecurityType.NewObjectTemporary,
                  Validfrom = DateTime.Now,
                  Validto = DateTime.Now.AddMinutes(5),
                  Secright = (int)AccessRights.CreateFullAccessRights().AccessRight,
                  Secuser = ActiveUserSession.User,
                  Usercreated = ActiveUserSession.User
               };
               Session.Save(secEntry);

               //add external reference
               Externalreferences aliasEntry = new Externalreferences
               {
                  Externalreference = externalReference,
                  Object = dbObject.Objectid,
                  Systemreference = systemReference,
                  Objecttype = dbObject.Objecttype,
               };
               // The Externalreferences row links the reference to the new Objectid. It is what
               // the subquery at the top and UpdateInternalObjectForId find on the next call, so
               // without it each fetch of the same reference would create another object.
               Session.Save(aliasEntry);
               Session.Flush();
               Session.Clear();
            }
            else
            {
               // An existing row is always passed to Update, but the UPDATE event is logged only
               // when one of the copy methods reported a change.
               Session.Update(dbObject);
               if (isDirty)
               {
                  string objectMetadataDump = Business.Browsing.GetObjectMetadataDump(dbObject);
                  History.EventLogger.LogEvent(Session, dbObject, 0, objectMetadataDump, "UPDATE", ActiveUserSession, dvEvent.EditObjectDetails);
               }
            }
         }
         else
         {
            isDirty = false; //lookup object is null because lookup plugin wasn't able to load object (or external object hasn't changed), object is not updateable.
         }

         return dbObject;
      }

      /// <summary>
      /// Builds a transient Objects instance from one plugin row. The row must contain the
      /// external-reference standard field key, or the indexer throws KeyNotFoundException. Keys
      /// starting with OBJ. set standard properties. When createFullObject is true, every other key
      /// is resolved to an object type definition of ot and stored in the extended-attribute
      /// dictionary chosen by that definition's table. The object gets full access rights and the
      /// request's system reference.
      /// </summary>
      private Objects GetDummyObjectForExternalObject(Dictionary<string,object> lookupEntry, Objecttypes ot, int dummyObjectId, bool createFullObject)
      {
         //get mandatory attribute EXTERNALREFERENCE
         string externalReference = string.Empty;
         var extRefValue = lookupEntry[((dvStandardField) dvStandardField.ExternalReference).GetStringValue()];
         // An Int32 or any other non-string value is turned into text with ToString, while a
         // string is taken as it is.
         if (extRefValue.GetType() == typeof(System.Int32))
         {
            externalReference = extRefValue.ToString();
         }
         else if (extRefValue.GetType() == typeof(System.String))
         {
            externalReference = extRefValue as string;
         }
         else
         {
            externalReference = extRefValue.ToString();
         }

         Objects dummyObject = new Objects
         {
            Objectid = dummyObjectId,
            Objecttype = ot.Objecttypeid,
            AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight,
            Extmetadata = externalReference,
            Systemreference = ValidatedRequestContext.SystemReferenceId
         };

         if (createFullObject)
         {
            // Creates the six extended-attribute dictionaries when the new object doesn't already
            // have them, so the Add calls below have a target.
            if (dummyObject.ExBA == null) dummyObject.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
            if (dummyObject.ExCA == null) dummyObject.ExCA = new Dictionary<Objecttypedefinition, Extendedcurrencyattributes>();
            if (dummyObject.ExDA == null) dummyObject.ExDA = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
            if (dummyObject.ExNA == null) dummyObject.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
            if (dummyObject.ExSA == null) dummyObject.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
            if (dummyObject.ExTA == null) dummyObject.ExTA = new Dictionary<Objecttypedefinition, Extendedtextattributes>();
         }

         foreach (var item in lookupEntry)
         {
            try
            {
               // OBJ. keys are matched ignoring case, and an OBJ. key not listed below is ignored.
               if (item.Key.StartsWithIgnoreCase("OBJ."))
               {
                  //get Standard Fields from OBJ.-Entries
                  if (item.Key.EqualsIgnoreCase("OBJ.NAME"))
                  {
                     // as string yields null for a non-string value instead of throwing.
                     dummyObject.Name = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.DESCRIPTION"))
                  {
                     dummyObject.Description = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.DATECREATED"))
                  {
                     DateTime? value = GetItemValueDateTime(item.Value);
                     // Datecreated is not nullable, so a missing or unparsable date becomes
                     // DateTime.MinValue, which GetExternalObjectByReference treats as unset.
                     dummyObject.Datecreated = value.HasValue ? value.Value : DateTime.MinValue;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.USERCREATED") || item.Key.Equals("OBJ.CREATEDUSERNAME"))
                  {
                     dummyObject.Createdusername = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.DATEEDITED"))
                  {
                     dummyObject.Dateedited = GetItemValueDateTime(item.Value);
                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.USEREDITED") || item.Key.Equals("OBJ.EDITEDUSERNAME"))
                  {
                     dummyObject.Editedusername = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.DELETEFLAG"))
                  {
                     int? value = GetItemValueNumeric(item.Value);
                     // A missing or unconvertible value gives 0 for the non-nullable Deleteflag,
                     // and likewise for Status below.
                     dummyObject.Deleteflag = value.HasValue ? value.Value : 0;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.STATUS"))
                  {
                     int? value = GetItemValueNumeric(item.Value);
                     dummyObject.Status = value.HasValue ? value.Value : 0;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.CHECKOUTUSER"))
                  {
                     dummyObject.Checkoutuser = GetItemValueNumeric(item.Value);

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.CHECKOUTLOCATION"))
                  {
                     dummyObject.Checkoutlocation = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.BARCODE"))
                  {
                     dummyObject.Barcode = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.DOCUMENTTYPE"))
                  {
                     dummyObject.Documenttype = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.VOUCHERDATE"))
                  {
                     dummyObject.Voucherdate = GetItemValueDateTime(item.Value);

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.VOUCHERTYPE"))
                  {
                     dummyObject.Vouchertype = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.VOUCHERNUMBER"))
                  {
                     dummyObject.Vouchernumber = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.EXTERNALVOUCHERNUMBER"))
                  {
                     dummyObject.Externalvouchernumber = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.TRANSACTIONKEY"))
                  {
                     dummyObject.Transactionkey = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.TRANSACTIONTYPE"))
                  {
                     dummyObject.Transactiontype = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.VALIDFROM"))
                  {
                     dummyObject.Validfrom = GetItemValueDateTime(item.Value);

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.VALIDUNTIL"))
                  {
                     dummyObject.Validuntil = GetItemValueDateTime(item.Value);

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.MAILFROM"))
                  {
                     dummyObject.Mailfrom = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.MAILTO"))
                  {
                     dummyObject.Mailto = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.MAILCC"))
                  {
                     dummyObject.Mailcc = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.MAILBCC"))
                  {
                     dummyObject.Mailbcc = item.Value as string;

                  }
                  else if (item.Key.EqualsIgnoreCase("OBJ.MAILSUBJECT"))
                  {
                     dummyObject.Mailsubject = item.Value as string;

                  }
               }
               else
               {
                  if (createFullObject)
                  {
                     // Resolves the key as a field name of ot. The definition's Fieldtype.Table,
                     // upper-cased, decides which typed dictionary receives the value, and tables
                     // not listed are skipped.
                     Objecttypedefinition otDef = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(ot, item.Key);
                     //get Advanced Fields from other Entries
                     switch (otDef.Fieldtype.Table.ToUpper())
                     {
                        case "DWADMIN.EXTENDEDSTRINGATTRIBUTES":
                           string stringValue = GetItemValueString(item.Value);
                           // Dictionary.Add throws ArgumentException if the same definition is
                           // added twice; the catch below logs that and rethrows it.
                           dummyObject.ExSA.Add(otDef, new Extendedstringattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = stringValue
                           });
                           break;
                        case "DWADMIN.EXTENDEDTEXTATTRIBUTES":
                           string textValue = GetItemValueString(item.Value);
                           dummyObject.ExTA.Add(otDef, new Extendedtextattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = textValue
                           });
                           break;
                        case "DWADMIN.EXTENDEDBOOLATTRIBUTES":
                           bool? boolValue = GetItemValueBool(item.Value);
                           dummyObject.ExBA.Add(otDef, new Extendedboolattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = boolValue
                           });
                           break;
                        case "DWADMIN.EXTENDEDDATETIMEATTRIBUTES":
                           DateTime? dtValue = GetItemValueDateTime(item.Value);
                           dummyObject.ExDA.Add(otDef, new Extendeddatetimeattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = dtValue
                           });
                           break;
                        case "DWADMIN.EXTENDEDNUMERICATTRIBUTES":
                           int? numValue = GetItemValueNumeric(item.Value);
                           dummyObject.ExNA.Add(otDef, new Extendednumericattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = numValue
                           });
                           break;
                        case "DWADMIN.EXTENDEDCURRENCYATTRIBUTES":
                           // Currency values are read as double.
                           double? currencyValue = GetItemValueDouble(item.Value);
                           dummyObject.ExCA.Add(otDef, new Extendedcurrencyattributes
                           {
                              Object = dummyObject,
                              Objecttypedefinition = otDef,
                              Value = currencyValue
                           });
                           break;


                        default:
                           break;
                     }
                  }
               }
            }
            catch (Exception)
            {
               // The warning names the failing key and object type. throw; rethrows the original
               // exception with its stack, so one bad entry fails the whole object.
               aku.WarnFormat("LookupProvider: Could not get object for external entry with lookupfield {0} for objecttype {1} (ID:{2})", item.Key, ot.Name, ot.Objecttypeid);
               throw;
            }
         }
         return dummyObject;
      }

      /// <summary>
      /// Converts any non-null value to its ToString text; null stays null.
      /// </summary>
      private string GetItemValueString(object itemValue)
      {
         if (itemValue == null)
            return null;

         return itemValue.ToString();
      }

      /// <summary>
      /// Convert.ToDateTime parses strings with the current culture. A value that can't be
      /// converted gives null instead of throwing, so "not a date" gives null.
      /// </summary>
      private DateTime? GetItemValueDateTime(object itemValue)
      {
         if (itemValue == null)
            return null;

         try
         {
            DateTime? result = Convert.ToDateTime(itemValue);
            return result;
         }
         catch
         {
            return null;
         }
      }

      /// <summary>
      /// Convert.ToBoolean accepts "true"/"false" strings and numbers, where 0 is false and any
      /// other number is true; "yes" fails and gives null.
      /// </summary>
      private bool? GetItemValueBool(object itemValue)
      {
         if (itemValue == null)
            return null;

         try
         {
            var result = Convert.ToBoolean(itemValue);
            return result;
         }
         catch
         {
            return null;
         }
      }

      /// <summary>
      /// Convert.ToInt32 rounds fractions to the nearest integer, and ties go to the even one, so
      /// 3.7 gives 4 and 2.5 gives 2. "42" gives 42, while "abc" or a value beyond the Int32 range
      /// gives null.
      /// </summary>
      private int? GetItemValueNumeric(object itemValue)
      {
         if (itemValue == null)
            return null;

         try
         {
            int? result = Convert.ToInt32(itemValue);
            return result;
         }
         catch
         {
            return null;
         }
      }

      private double? GetItemValueDouble(object itemValue)
      {
         if (itemValue == null)
            return null;

         try
         {
            double? result = Convert.ToDouble(itemValue);
            return result;
         }
         catch
         {
            return null;
         }
      }



      /// <summary>
      /// Validates and stores a configuration, then brings its plugin instance in line with it. A
      /// null config, an empty class name or a Systemreference of 0 or less is rejected before
      /// anything is written. Passing null for either list keeps that part of the stored JSON, and
      /// a non-null list replaces it. A Configurationid of 0 or less marks a new row, which is
      /// saved and loaded. Otherwise the old instance is unloaded, a new one is loaded with the new
      /// settings, and the row is updated.
      /// </summary>
      public Lookuppluginconfiguration SetLookupPluginConfiguration(Lookuppluginconfiguration config, IList<LookupPluginConfigurationValue> configurationProperties, IList<LookupPluginFieldConfiguration> fieldConfiguration)
      {
         // opc refers to the same object as config, so the caller's instance receives the new
         // JSON.
         Lookuppluginconfiguration opc = config;
         if (config == null)
         {
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetLookupPluginConfiguration", "SetLookupPluginConfiguration_InvalidLookupPluginConfigurationException");
            throw new InvalidLookupPluginConfigurationException(ActiveUserSession.Userloginname, lsm);
         }

         if (String.IsNullOrWhiteSpace(config.Lookuppluginclass))
         {
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetLookupPluginConfiguration", "SetLookupPluginConfiguration_InvalidLookupPluginConfigurationException");
            throw new InvalidLookupPluginConfigurationException(ActiveUserSession.Userloginname, lsm);
         }

         if (config.Systemreference <= 0)
         {
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetLookupPluginConfiguration", "SetLookupPluginConfiguration_InvalidSystemReferenceException");
            throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, lsm);
         }


         try
         {
            //Set configuration into json
            var lpConfig = new LookupPluginConfig();

            if (configurationProperties != null)
            {
               lpConfig.Values = configurationProperties.ToList();
            }
            else
            {
               lpConfig.Values = opc.Configuration.FromJson<LookupPluginConfig>().Values;
            }

            if (fieldConfiguration != null)
            {
               lpConfig.Fields = fieldConfiguration.ToList();
            }
            else
            {
               lpConfig.Fields = opc.Configuration.FromJson<LookupPluginConfig>().Fields;
            }
            
            // Values and Fields are serialized together as one JSON object, the shape
            // LoadAndInitLookupPluginConfiguration reads back.
            opc.Configuration = lpConfig.ToJson();

            if (opc.Configurationid <= 0) //new
            {
               // Save comes before loading so the row has its Configurationid, which is the key in
               // the instance dictionary.
               Session.Save(opc);

               //load plugin
               LoadAndInitLookupPluginConfiguration(opc);
            }
            else //edit
            {
               //unload plugin
               UnloadLookupPluginConfiguration(opc);

               //reload plugin
               LoadAndInitLookupPluginConfiguration(opc);


               // Update runs after the reload. If the license check fails during the reload, the
               // row has already been set inactive, and this update stores the new configuration
               // along with that state.
               Session.Update(opc);
            }
         }
         catch (Exception ex)
         {
            aku.Error(string.Format("Error while saving Lookup plugin configuration {0} for class {1}", opc.Configurationid, opc.Lookuppluginclass), ex);
            throw;
         }
         // Save or load errors are logged in the catch above and passed on to the caller.
         return opc;
      }

      /// <summary>
      /// Deletes each listed configuration and unloads its plugin, carrying on after a failure. Ids
      /// of 0 or less, unknown ids and ids whose delete throws are collected, and one
      /// InvalidLookupPluginConfigurationException listing them is thrown at the end. Example: ids
      /// 3, -1 and 9 with 9 missing deletes 3 and reports "-1, 9".
      /// </summary>
      public void DeleteLookupPluginConfiguration(List<int> LookupPluginConfigurationIds)
      {
         bool errorState = false;
         string messageText = "";

         foreach (int opcid in LookupPluginConfigurationIds)
         {
            try
            {
               if (opcid <= 0)
               {
                  var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteLookupPluginConfiguration", "DeleteLookupPluginConfiguration_InvalidLookupPluginConfigurationException", opcid);
                  throw new InvalidLookupPluginConfigurationException(ActiveUserSession.Userloginname, lsm);
               }

               // AllLookupPluginConfigurations includes inactive rows, so deactivated
               // configurations can be deleted too. It reloads every configuration for each id in
               // the list.
               Lookuppluginconfiguration opc = AllLookupPluginConfigurations.FirstOrDefault(x => x.Configurationid == opcid);
               if (opc == null)
               {
                  var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteLookupPluginConfiguration", "DeleteLookupPluginConfiguration_InvalidLookupPluginConfigurationException", opcid);
                  throw new InvalidLookupPluginConfigurationException(ActiveUserSession.Userloginname, lsm);
               }

               // Delete is called before the unload. UnloadLookupPluginConfiguration catches its
               // own errors, so a configuration with no loaded instance is not marked as failed.
               Session.Delete(opc);

               //unload plugin
               UnloadLookupPluginConfiguration(opc);
            }
            catch
            {
               errorState = true;
               if (String.IsNullOrEmpty(messageText))
               {
                  messageText += opcid.ToString();
               }
               else
               {
                  messageText = messageText + ", " + opcid.ToString();
               }
            }
         }
         if (errorState)
         {
            var lsm = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteLookupPluginConfiguration", "InvalidLookupPluginConfigurationException", messageText);
            throw new InvalidLookupPluginConfigurationException(ActiveUserSession.Userloginname, lsm);
         }
      }
   }
}
