/*
 * Builds the one AutoMapper configuration the server uses to move data between cyravik.Data.Dal
 * entities, cyravik.Contract.Dto objects and the documentation models, then validates it and
 * publishes the mapper through StaticObjects.AutoMapperInstance. Outbound maps (entity to DTO)
 * mostly reduce related entities to integer ids and leave server-only fields unset. Inbound maps
 * (DTO to entity) either ignore members the server keeps for itself or hand the work to
 * ResolverHelper resolvers and converters. After the mapper is stored, the method registers
 * auto-increment ids for three types on LiteDB's global BsonMapper. CreateMappings has to run
 * before any code reads AutoMapperInstance.
 */
using System;
using System.Collections.Generic;
namespace cyravik.Services.Common
{
    public partial class MappingHelper
    {
        /// <summary>
        /// Any exception from building or validating the configuration reaches the caller. In that
        /// case StaticObjects.AutoMapperInstance keeps its old value, because it is assigned only
        /// after AssertConfigurationIsValid succeeds.
        /// </summary>
        public static void CreateMappings()
        {
            // AutoMapper runs this lambda inside the MapperConfiguration constructor, so every
            // CreateMap below is registered before the object exists. The finished configuration
            // cannot be extended later; a new map has to be added inside this lambda.
            AutoMapper.MapperConfiguration mapperConfiguration = new AutoMapper.MapperConfiguration(cfg =>
            {
                // Maps with no ForMember rely on AutoMapper matching destination members to source
                // members by name. Any destination member left without a match makes the
                // validation after this lambda throw at startup.
                cfg.CreateMap<cyravik.Data.Dal.Configuration, cyravik.Contract.Dto.dtoConfiguration>();
                // Nothing is ignored here, so every member of dtoFieldtypes needs a same-named
                // source member on Fieldtypes.
                cfg.CreateMap<cyravik.Data.Dal.Fieldtypes, cyravik.Contract.Dto.dtoFieldtypes>();
                // Related entities are flattened to their integer ids for the client, so
                // Objecttype and Fieldtype must be loaded on the source or the id lookup throws a
                // null reference.
                cfg.CreateMap<cyravik.Data.Dal.Objecttypedefinition, cyravik.Contract.Dto.dtoObjecttypedefinition>()
                .ForMember(x => x.Objecttype, opt => opt.MapFrom(src => src.Objecttype.Objecttypeid))
                .ForMember(x => x.Fieldtype, opt => opt.MapFrom(src => src.Fieldtype.Fieldtypeid));
                // Lets a collection of definitions be mapped straight to a list of their ids.
                cfg.CreateMap<cyravik.Data.Dal.Objecttypedefinition, int>().ConstructUsing(src => src.Objecttypedefinitionid);
                // Objecttypes has two maps, one to its DTO and one to int. AutoMapper chooses
                // between them by the destination type the caller asks for, so full records and id
                // lists come from the same entities.
                cfg.CreateMap<cyravik.Data.Dal.Objecttypes, cyravik.Contract.Dto.dtoObjecttypes>();
                // For example, mapping a list of Objecttypes with ids 5 and 9 to List<int> gives
                // [5, 9], because each element goes through this map.
                cfg.CreateMap<cyravik.Data.Dal.Objecttypes, int>().ConstructUsing(src => src.Objecttypeid);
                cfg.CreateMap<cyravik.Data.Dal.Imageresources, cyravik.Contract.Dto.dtoImageresources>();
                // The outbound session map copies every same-named member. The inbound map further
                // down ignores state, expiry, connection times and group ids, so the two
                // directions are not symmetric.
                cfg.CreateMap<cyravik.Data.Dal.Usersessions, cyravik.Contract.Dto.dtoUsersessions>();
                // Every member, including Settingid and User, goes out by name. The reverse map
                // leaves those two unset.
                cfg.CreateMap<cyravik.Data.Dal.Usersettings, cyravik.Contract.Dto.dtoUsersettings>();
                cfg.CreateMap<cyravik.Data.Dal.Usersandqueries, cyravik.Contract.Dto.dtoUsersandqueries>();
                // Registeredsystems is the source for two DTOs. This plain one needs no Ignore,
                // unlike the information DTO below, whose extra figures have no stored column.
                cfg.CreateMap<cyravik.Data.Dal.Registeredsystems, cyravik.Contract.Dto.dtoRegisteredsystems>();
                // The counts and space figures are not stored on the record and stay at their
                // default values after mapping; the caller has to fill them in.
                cfg.CreateMap<cyravik.Data.Dal.Registeredsystems, cyravik.Contract.Dto.dtoRegisteredsystemsInformation>()
                    .ForMember(x => x.DocumentCount, opt => opt.Ignore())
                    .ForMember(x => x.ObjectCount, opt => opt.Ignore())
                    .ForMember(x => x.DocumentSpace, opt => opt.Ignore())
                    .ForMember(x => x.ImportSpace, opt => opt.Ignore());
                // Settingid and Systemreference are copied out by name here. The reverse map
                // leaves them untouched, so a client sees the key but cannot change it.
                cfg.CreateMap<cyravik.Data.Dal.Serversettings, cyravik.Contract.Dto.dtoServersettings>();
                // The typed attribute maps share one pattern: the owning object and the definition
                // are reduced to their integer ids, so the DTO carries no entity graph. The way
                // back goes through the ResolverHelper converters, not through these member maps.
                cfg.CreateMap<cyravik.Data.Dal.Extendedboolattributes, cyravik.Contract.Dto.dtoExtendedboolattributes>()
                    .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                    .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                    .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Currency attributes have no AfterMap, so every value, whatever its definition
                // id, reaches the DTO unchanged.
                cfg.CreateMap<cyravik.Data.Dal.Extendedcurrencyattributes, cyravik.Contract.Dto.dtoExtendedcurrencyattributes>()
                   .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                   .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                   .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // The nulling in this AfterMap also runs whenever a datetime attribute is mapped
                // as a dictionary value, since the KeyValuePair maps below route values through
                // this map.
                cfg.CreateMap<cyravik.Data.Dal.Extendeddatetimeattributes, cyravik.Contract.Dto.dtoExtendeddatetimeattributes>()
                    .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                    .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                    .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); })
                    .AfterMap((orig, dest) =>
                    {
                        // A datetime attribute whose definition id is 3 or 4 is mapped with a null
                        // value; the check reads the destination id, so it runs after the member
                        // mappings above have filled it.
                        if (dest.Objecttypedefinition == 3 || dest.Objecttypedefinition == 4)
                            dest.Value = null;
                    });
                // Numeric attributes follow the bool pattern, with no value filtering.
                cfg.CreateMap<cyravik.Data.Dal.Extendednumericattributes, cyravik.Contract.Dto.dtoExtendednumericattributes>()
                   .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                   .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                   .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Because the check reads the already-mapped destination id, it depends on the
                // Objecttypedefinition member map above running before the AfterMap.
                cfg.CreateMap<cyravik.Data.Dal.Extendedstringattributes, cyravik.Contract.Dto.dtoExtendedstringattributes>()
                   .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                   .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                   .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); })
                    .AfterMap((orig, dest) =>
                    {
                        // A string attribute whose definition id is 1 is mapped with a null value,
                        // so that field's content never leaves the server through this map.
                        if (dest.Objecttypedefinition == 1)
                            dest.Value = null;
                    });
                // Text attributes are flattened like the others, and their values pass through
                // unfiltered.
                cfg.CreateMap<cyravik.Data.Dal.Extendedtextattributes, cyravik.Contract.Dto.dtoExtendedtextattributes>()
                   .ForMember(x => x.Object, opt => { opt.MapFrom(src => src.Object.Objectid); })
                   .ForMember(x => x.Objecttypedefinition, opt => { opt.MapFrom(src => src.Objecttypedefinition.Objecttypedefinitionid); })
                   .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Dictionaries keyed by a definition entity become dictionaries keyed by its id,
                // with each value going through the matching attribute map above. A null key
                // entity throws.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendedboolattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendedboolattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Each dictionary entry is rebuilt with the definition id as key. Its value goes
                // through the datetime attribute map, so that map's nulling applies inside
                // dictionaries as well.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendeddatetimeattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendeddatetimeattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Currency entries are rekeyed by definition id and their values pass through the
                // currency attribute map.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendedcurrencyattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendedcurrencyattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Numeric entries are rekeyed the same way.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendednumericattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendednumericattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // String entries are rekeyed by definition id, and their values go through the
                // string attribute map, which applies its own nulling rule.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendedstringattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendedstringattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // Text entries are rekeyed by definition id, and their values pass through the
                // text attribute map unchanged.
                cfg.CreateMap<KeyValuePair<cyravik.Data.Dal.Objecttypedefinition, cyravik.Data.Dal.Extendedtextattributes>, KeyValuePair<int, cyravik.Contract.Dto.dtoExtendedtextattributes>>()
                    .ForMember(x => x.Key, opt => { opt.MapFrom(src => src.Key.Objecttypedefinitionid); })
                     .ForMember(x => x.Value, opt => { opt.MapFrom(src => src.Value); });
                // ExA and ExtendedAttributes are never filled by this map.
                cfg.CreateMap<cyravik.Data.Dal.Objects, cyravik.Contract.Dto.dtoObjects>()
                    .ForMember(x => x.ExA, opt => { opt.Ignore(); })
                    .ForMember(x => x.ExtendedAttributes, opt => { opt.Ignore(); })
                    .AfterMap((orig, dest) =>
                    {
                        // Entries keyed 1 in ExSA and 3 or 4 in ExDA are removed from the outgoing
                        // object, matching the nulling in the string and datetime attribute maps.
                        // Both null checks are needed because a source without these collections
                        // leaves them null.
                        if (dest.ExSA != null && dest.ExSA.ContainsKey(1))
                            dest.ExSA.Remove(1);
                        // The two ExDA checks are separate statements, so key 4 is still removed
                        // when key 3 was absent.
                        if (dest.ExDA != null && dest.ExDA.ContainsKey(3))
                            dest.ExDA.Remove(3);
                        // When both keys are present, both checks fire one after the other and the
                        // dictionary loses two entries.
                        if (dest.ExDA != null && dest.ExDA.ContainsKey(4))
                            dest.ExDA.Remove(4);
                    });

                // The base DTO shares the source's property names, so no member setup is needed.
                cfg.CreateMap<cyravik.Data.Dal.Objects, cyravik.Contract.Dto.dtoObjectsBase>();

                // A list of Objects mapped to List<int> keeps element order; for example, objects
                // with ids 10 and 12 become [10, 12].
                cfg.CreateMap<cyravik.Data.Dal.Objects, int>().ConstructUsing(src => src.Objectid);
                // Maps an object to its Name alone, for example when a list of names is requested.
                cfg.CreateMap<cyravik.Data.Dal.Objects, string>().ConstructUsing(src => src.Name);
                // ObjectsMaintenance has its own int map, also reading Objectid, so maintenance
                // lists can be reduced to object ids in the same way as Objects lists.
                cfg.CreateMap<cyravik.Data.Dal.ObjectsMaintenance, int>().ConstructUsing(src => src.Objectid);
                // Maps a queue entry to Idxobject, not to its own key, so a list of entries
                // becomes a list of object ids.
                cfg.CreateMap<cyravik.Data.Dal.Indexworkerqueue, int>().ConstructUsing(src => src.Idxobject);
                // Versionname has no source on the entity and stays at its default after mapping,
                // so code that returns versions must fill it in itself.
                cfg.CreateMap<cyravik.Data.Dal.Versions, cyravik.Contract.Dto.dtoVersions>()
                    .ForMember(x => x.Versionname, opt => opt.Ignore());

                // The extended rule is built by a resolver rather than copied from a property.
                cfg.CreateMap<cyravik.Data.Dal.Constr, cyravik.Contract.Dto.dtoConstr>()
                    .ForMember(x => x.Extendedconstr, opt => { opt.MapFrom<cyravik.Services.Common.ResolverHelper.ResolveConstrExtendedrule>(); });
                // The parent rule is sent as its Constrid. The reverse map ignores Constr, so the
                // caller has to attach the parent entity.
                cfg.CreateMap<cyravik.Data.Dal.Constritems, cyravik.Contract.Dto.dtoConstritems>()
                    .ForMember(x => x.Constr, opt => { opt.MapFrom(src => src.Constr.Constrid); });
                // The rule reference becomes its Constrid. The way back does not mirror this;
                // GroupsandrulesConverter does the whole conversion.
                cfg.CreateMap<cyravik.Data.Dal.Groupsandrules, cyravik.Contract.Dto.dtoGroupsandrules>()
                    .ForMember(x => x.Rule, opt => { opt.MapFrom(src => src.Rule.Constrid); });
                // Both resolved objects stay at their defaults after mapping. Without these Ignore
                // calls the validation would fail, since the entity offers no same-named members
                // for them.
                cfg.CreateMap<cyravik.Data.Dal.Aclsecurity, cyravik.Contract.Dto.dtoAclsecurity>()
                    .ForMember(x => x.SecruleObject, opt => { opt.Ignore(); })
                    .ForMember(x => x.SecuserObject, opt => { opt.Ignore(); });

                // Mapping ACL entries to List<int> gives their Securityid values, for example
                // entries with ids 3 and 8 become [3, 8].
                cfg.CreateMap<cyravik.Data.Dal.Aclsecurity, int>().ConstructUsing(src => src.Securityid);
                // Any positive count becomes true; zero or a negative value becomes false.
                cfg.CreateMap<cyravik.Data.Dal.Logging, cyravik.Contract.Dto.dtoLogging>()
                    .ForMember(x => x.MetadataAvailable, opt => opt.MapFrom(src => src.MetadataAvailable > 0 ? true : false));
                // Notes and stamps are plain in both directions; their reverse maps appear further
                // down without any Ignore.
                cfg.CreateMap<cyravik.Data.Dal.Notes, cyravik.Contract.Dto.dtoNotes>();
                cfg.CreateMap<cyravik.Data.Dal.Stamps, cyravik.Contract.Dto.dtoStamps>();


                // The inbound direction has two targets, Workflowmodel and Workflowmodelfull. The
                // second ignores Workflowdefinition.
                cfg.CreateMap<cyravik.Data.Dal.Workflowmodel, cyravik.Contract.Dto.dtoWorkflowmodel>();
                // The model is sent as its id. The reverse map builds a stub Workflowmodel that
                // holds only that id.
                cfg.CreateMap<cyravik.Data.Dal.Workflowmodelregistration, cyravik.Contract.Dto.dtoWorkflowmodelregistration>()
                    .ForMember(x => x.Workflowmodel, opt => { opt.MapFrom(src => src.Workflowmodel.Workflowmodelid); });
                // Only the model id goes out with a workflow; its other model fields are not
                // copied here, unlike in the task map below.
                cfg.CreateMap<cyravik.Data.Dal.Workflow, cyravik.Contract.Dto.dtoWorkflow>()
                    .ForMember(x => x.Workflowmodel, opt => { opt.MapFrom(src => src.Workflowmodel.Workflowmodelid); });
                // The task reference becomes its Taskid.
                cfg.CreateMap<cyravik.Data.Dal.Taskassignment, cyravik.Contract.Dto.dtoTaskassignment>()
                      .ForMember(x => x.Task, opt => { opt.MapFrom(src => src.Task.Taskid); });
                // Workflow and workflow model fields are copied onto the task so the client needs
                // no second lookup. Workflow and Workflow.Workflowmodel must both be loaded on the
                // source.
                cfg.CreateMap<cyravik.Data.Dal.Task, cyravik.Contract.Dto.dtoTask>()
                      .ForMember(x => x.Workflow, opt => { opt.MapFrom(src => src.Workflow.Workflowid); })
                     .ForMember(x => x.Workflow_Workflowname, opt => { opt.MapFrom(src => src.Workflow.Workflowname); })
                     .ForMember(x => x.Workflow_Workflowdisplayname, opt => { opt.MapFrom(src => src.Workflow.Workflowdisplayname); })
                     .ForMember(x => x.Workflow_Workflowdescription, opt => { opt.MapFrom(src => src.Workflow.Workflowdescription); })
                     .ForMember(x => x.Workflow_Workflowmodelid, opt => { opt.MapFrom(src => src.Workflow.Workflowmodel.Workflowmodelid); })
                     .ForMember(x => x.Workflow_Workflowmodeltype, opt => { opt.MapFrom(src => src.Workflow.Workflowmodel.Workflowmodeltype); })
                     .ForMember(x => x.Workflow_Workflowmodelguid, opt => { opt.MapFrom(src => src.Workflow.Workflowmodel.Workflowmodelguid); })
                     .ForMember(x => x.Workflow_Firstobjectid, opt => { opt.MapFrom(src => src.Workflow.Firstobjectid); })
                     .ForMember(x => x.Workflow_Firstobjecttypeid, opt => { opt.MapFrom(src => src.Workflow.Firstobjecttypeid); })
                     .ForMember(x => x.Workflow_Firstobjectelement, opt => { opt.Ignore(); })
                     .ForMember(x => x.Workflow_Datecreated, opt => { opt.MapFrom(src => src.Workflow.Datecreated); })
                     .ForMember(x => x.Workflow_Usercreated, opt => { opt.MapFrom(src => src.Workflow.Usercreated); })
                     .ForMember(x => x.Workflow_Createdusername, opt => { opt.MapFrom(src => src.Workflow.Createdusername); })
                     .ForMember(x => x.Workflow_Datelastactivity, opt => { opt.MapFrom(src => src.Workflow.Datelastactivity); })
                     .ForMember(x => x.Workflow_Userlastactivity, opt => { opt.MapFrom(src => src.Workflow.Userlastactivity); })
                     .ForMember(x => x.Workflow_Lastactivityusername, opt => { opt.MapFrom(src => src.Workflow.Lastactivityusername); });
                // Log entries carry only the Workflowid of their workflow.
                cfg.CreateMap<cyravik.Data.Dal.Workflowlog, cyravik.Contract.Dto.dtoWorkflowlog>()
                      .ForMember(x => x.Workflow, opt => { opt.MapFrom(src => src.Workflow.Workflowid); });
                // Workflow values carry only the Workflowid of their workflow as well.
                cfg.CreateMap<cyravik.Data.Dal.Workflowvalue, cyravik.Contract.Dto.dtoWorkflowvalue>()
                      .ForMember(x => x.Workflow, opt => { opt.MapFrom(src => src.Workflow.Workflowid); });

                // The password field is always left empty when data goes to the client.
                cfg.CreateMap<cyravik.Data.Dal.Batchimportusers, cyravik.Contract.Dto.dtoBatchimportusers>()
                    .ForMember(x => x.NewPassword, opt => { opt.Ignore(); });
                // Owner and system reference are reduced to their ids, so both must be loaded on
                // the source entity.
                cfg.CreateMap<cyravik.Data.Dal.Batchimports, cyravik.Contract.Dto.dtoBatchimports>()
                      .ForMember(x => x.Owner, opt => { opt.MapFrom(src => src.Owner.Batchimportuserid); })
                     .ForMember(x => x.Systemreference, opt => { opt.MapFrom(src => src.Systemreference.Systemreferenceid); });
                // The batch import and the starting user are each sent as an id.
                cfg.CreateMap<cyravik.Data.Dal.Batchimportsessions, cyravik.Contract.Dto.dtoBatchimportsessions>()
                      .ForMember(x => x.Batchimport, opt => { opt.MapFrom(src => src.Batchimport.Batchimportid); })
                     .ForMember(x => x.Startedbyuser, opt => { opt.MapFrom(src => src.Startedbyuser.Batchimportuserid); });
                // The session goes out as its id. The reverse map ignores it, and the DTO gets an
                // auto-increment id in LiteDB at the end of this method.
                cfg.CreateMap<cyravik.Data.Dal.Batchimportlog, cyravik.Contract.Dto.dtoBatchimportlog>()
                  .ForMember(x => x.Batchimportsession, opt => { opt.MapFrom(src => src.Batchimportsession.Batchimportsessionid); });

                // The source here is a service-side information object rather than a database
                // entity, and its members map to the DTO by name.
                cfg.CreateMap<cyravik.Services.Maintenance.Database.DatabaseInformation, cyravik.Contract.Dto.dtoDatabaseinformation>();
                // The product version maps by name with nothing ignored, so both types must keep
                // matching member names.
                cfg.CreateMap<cyravik.Contract.Common.ProductVersion, cyravik.Contract.Dto.dtoProductversion>();

                //plugins
                cfg.CreateMap<cyravik.Contract.Plugins.AuthenticationModulePlugin.AuthenticationModuleInfoAttribute, cyravik.Contract.Dto.dtoAuthenticationmoduleplugin>();
                // Alias, name, description and capability flags are not stored columns and stay at
                // default values after mapping; the caller sets them.
                cfg.CreateMap<cyravik.Data.Dal.Authenticationmoduleconfiguration, cyravik.Contract.Dto.dtoAuthenticationmoduleconfiguration>()
                    .ForMember(x => x.Systemalias, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemname, opt => { opt.Ignore(); })
                    .ForMember(x => x.Authenticationmoduledescription, opt => { opt.Ignore(); })
                    .ForMember(x => x.CanChangePassword, opt => { opt.Ignore(); })
                    .ForMember(x => x.ShowInLoginScreen, opt => { opt.Ignore(); });

                // The plugin info attribute maps to its DTO purely by member name.
                cfg.CreateMap<cyravik.Contract.Plugins.OperationPlugin.OperationPluginInfoAttribute, cyravik.Contract.Dto.dtoOperationplugin>();
                // The client's Displayname is taken from the stored plugin name.
                cfg.CreateMap<cyravik.Data.Dal.Operationpluginconfiguration, cyravik.Contract.Dto.dtoOperationpluginconfiguration>()
                    .ForMember(x => x.Systemalias, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemname, opt => { opt.Ignore(); })
                    .ForMember(x => x.Operationplugindescription, opt => { opt.Ignore(); })
                    .ForMember(x => x.Displayname, opt => { opt.MapFrom(src => src.Operationpluginname); });

                // Lookup, two-factor and cloud gateway plugins repeat the operation plugin
                // pattern: the info attribute maps by name, and the configuration takes its
                // Displayname from the stored plugin name.
                cfg.CreateMap<cyravik.Contract.Plugins.LookupPlugin.LookupPluginInfoAttribute, cyravik.Contract.Dto.dtoLookupplugin>();
                // Alias, system name and description stay at their defaults, so the caller must
                // set them before returning the DTO.
                cfg.CreateMap<cyravik.Data.Dal.Lookuppluginconfiguration, cyravik.Contract.Dto.dtoLookuppluginconfiguration>()
                    .ForMember(x => x.Systemalias, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemname, opt => { opt.Ignore(); })
                    .ForMember(x => x.Lookupplugindescription, opt => { opt.Ignore(); })
                    .ForMember(x => x.Displayname, opt => { opt.MapFrom(src => src.Lookuppluginname); });

                cfg.CreateMap<cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin.TwoFactorAuthenticationPluginInfoAttribute, cyravik.Contract.Dto.dtoTwofactorauthenticationplugin>();
                // Displayname comes from Twofactorauthenticationpluginname, and the alias and
                // description fields are left for the caller.
                cfg.CreateMap<cyravik.Data.Dal.Twofactorauthenticationpluginconfiguration, cyravik.Contract.Dto.dtoTwofactorauthenticationpluginconfiguration>()
                    .ForMember(x => x.Systemalias, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemname, opt => { opt.Ignore(); })
                    .ForMember(x => x.Twofactorauthenticationplugindescription, opt => { opt.Ignore(); })
                    .ForMember(x => x.Displayname, opt => { opt.MapFrom(src => src.Twofactorauthenticationpluginname); });

                cfg.CreateMap<cyravik.Contract.Plugins.CloudServiceGatewayPlugin.CloudServiceGatewayPluginInfoAttribute, cyravik.Contract.Dto.dtoCloudservicegatewayplugin>();
                // Displayname comes from Cloudservicegatewaypluginname, and the alias and
                // description fields are left for the caller.
                cfg.CreateMap<cyravik.Data.Dal.Cloudservicegatewaypluginconfiguration, cyravik.Contract.Dto.dtoCloudservicegatewaypluginconfiguration>()
                    .ForMember(x => x.Systemalias, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemname, opt => { opt.Ignore(); })
                    .ForMember(x => x.Cloudservicegatewayplugindescription, opt => { opt.Ignore(); })
                    .ForMember(x => x.Displayname, opt => { opt.MapFrom(src => src.Cloudservicegatewaypluginname); });

                // Recipients are not filled from the entity in either direction. Code that needs
                // them builds them separately.
                cfg.CreateMap<cyravik.Data.Dal.Downloads, cyravik.Contract.Dto.dtoDownloads>()
                    .ForMember(x => x.DownloadRecipients, opt => { opt.Ignore(); });
                // The parent download becomes its Downloadid. Url stays at its default, so it must
                // be set by the code that returns recipients.
                cfg.CreateMap<cyravik.Data.Dal.Downloadrecipients, cyravik.Contract.Dto.dtoDownloadrecipients>()
                    .ForMember(x => x.Download, opt => { opt.MapFrom(src => src.Download.Downloadid); })
                    .ForMember(x => x.Url, opt => { opt.Ignore(); });
                // Operations carry only the id of their recipient.
                cfg.CreateMap<cyravik.Data.Dal.Downloadoperations, cyravik.Contract.Dto.dtoDownloadoperations>()
                    .ForMember(x => x.Downloadrecipient, opt => { opt.MapFrom(src => src.Downloadrecipient.Downloadrecipientid); });

                // A collection is sent with its system reference's id.
                cfg.CreateMap<cyravik.Data.Dal.Sccollections, cyravik.Contract.Dto.dtoSccollections>()
                    .ForMember(x => x.Systemreference, opt => { opt.MapFrom(src => src.Systemreference.Systemreferenceid); });
                // The stored member type is cast straight to the enum. C# casts do not check
                // membership, so a stored number with no named member still arrives as that
                // number.
                cfg.CreateMap<cyravik.Data.Dal.Sckeys, cyravik.Contract.Dto.dtoSckeys>()
                     .ForMember(x => x.Sccollection, opt => { opt.MapFrom(src => src.Sccollection.Sccollectionid); })
                     .ForMember(x => x.Membertype, opt => { opt.MapFrom(src => (cyravik.Contract.Common.dvSecuredContentCollectionMemberType)src.Membertype); });


                #region abap plugin
                // Reverse maps from DTO to record, used when settings come back from the client.
                cfg.CreateMap<cyravik.Contract.Dto.dtoRegisteredsystems, cyravik.Data.Dal.Registeredsystems>();
                // The DTO's extra count and space figures have no matching entity members.
                // Validation only checks destination members, so these source members are simply
                // not read.
                cfg.CreateMap<cyravik.Contract.Dto.dtoRegisteredsystemsInformation, cyravik.Data.Dal.Registeredsystems>();
                // The key and owning system reference are kept from the target, so updating an
                // existing record cannot move it or change its id.
                cfg.CreateMap<cyravik.Contract.Dto.dtoServersettings, cyravik.Data.Dal.Serversettings>()
                    .ForMember(x => x.Settingid, opt => { opt.Ignore(); })
                    .ForMember(x => x.Systemreference, opt => { opt.Ignore(); });
                // The user settings key and owning User are left untouched on the target, so this
                // map cannot move a setting to another user.
                cfg.CreateMap<cyravik.Contract.Dto.dtoUsersettings, cyravik.Data.Dal.Usersettings>()
                    .ForMember(x => x.Settingid, opt => { opt.Ignore(); })
                    .ForMember(x => x.User, opt => { opt.Ignore(); });
                // Every entity member is filled by name from the DTO.
                cfg.CreateMap<cyravik.Contract.Dto.dtoUsersandqueries, cyravik.Data.Dal.Usersandqueries>();
                #endregion

                #region cyravik.Data.Dal
                // The complex rule text is rebuilt by a resolver. Lookup and base rule are left
                // unset and must be attached by the caller.
                cfg.CreateMap<cyravik.Contract.Dto.dtoConstr, cyravik.Data.Dal.Constr>()
                    .ForMember(x => x.Complexconstrtext, opt => { opt.MapFrom<ResolverHelper.ResolveConstrtextValue>(); })
                    .ForMember(x => x.Constrlookup, opt => { opt.Ignore(); })
                    .ForMember(x => x.Baseconstr, opt => { opt.Ignore(); });
                // The parent rule is ignored here as well, so a rule item has to be attached to
                // its Constr by the caller.
                cfg.CreateMap<cyravik.Contract.Dto.dtoConstritems, cyravik.Data.Dal.Constritems>()
                    .ForMember(x => x.Constr, opt => { opt.Ignore(); });
                // The whole conversion is done by a custom converter; no member mapping from this
                // configuration applies to this pair.
                cfg.CreateMap<cyravik.Contract.Dto.dtoGroupsandrules, cyravik.Data.Dal.Groupsandrules>().ConvertUsing<ResolverHelper.GroupsandrulesConverter>();
                // Object types go back by name, with nothing ignored.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjecttypes, cyravik.Data.Dal.Objecttypes>();
                // The DTO carries ids for field type and object type, and the two resolvers turn
                // them back into entity references.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjecttypedefinition, cyravik.Data.Dal.Objecttypedefinition>()
                    .ForMember(x => x.Fieldtype, opt => { opt.MapFrom<ResolverHelper.ResolveObjecttypedefinitionFieldtype>(); })
                    .ForMember(x => x.Objecttype, opt => { opt.MapFrom<ResolverHelper.ResolveObjecttypedefinitionObjecttypes>(); });
                // Image resources are plain in both directions.
                cfg.CreateMap<cyravik.Contract.Dto.dtoImageresources, cyravik.Data.Dal.Imageresources>();
                // An integer id is turned back into a definition entity by a converter, which lets
                // DTO id fields map onto entity references.
                cfg.CreateMap<int, cyravik.Data.Dal.Objecttypedefinition>().ConvertUsing<ResolverHelper.ObjecttypedefinitionConverter>();
                // The attribute DTOs are rebuilt into entities by custom converters, so changes to
                // their members need to be made in those converters.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendedboolattributes, cyravik.Data.Dal.Extendedboolattributes>()
                    .ConvertUsing<ResolverHelper.ExtendedboolattributesConverter>();
                // Currency attributes follow the same converter pattern as bool.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendedcurrencyattributes, cyravik.Data.Dal.Extendedcurrencyattributes>()
                    .ConvertUsing<ResolverHelper.ExtendedcurrencyattributesConverter>();
                // Datetime attributes are rebuilt by their own converter. Values nulled on the way
                // out are not restored by this map.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendeddatetimeattributes, cyravik.Data.Dal.Extendeddatetimeattributes>()
                    .ConvertUsing<ResolverHelper.ExtendeddatetimeattributesConverter>();
                // Numeric attributes are rebuilt by their own converter.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendednumericattributes, cyravik.Data.Dal.Extendednumericattributes>()
                    .ConvertUsing<ResolverHelper.ExtendednumericattributesConverter>();
                // String attributes are rebuilt by their own converter.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendedstringattributes, cyravik.Data.Dal.Extendedstringattributes>()
                    .ConvertUsing<ResolverHelper.ExtendedstringattributesConverter>();
                // Text attributes are rebuilt by their own converter.
                cfg.CreateMap<cyravik.Contract.Dto.dtoExtendedtextattributes, cyravik.Data.Dal.Extendedtextattributes>()
                    .ConvertUsing<ResolverHelper.ExtendedtextattributesConverter>();
                // Attribute collections, tree fields, versions, relations and ACLs are never
                // written from client data through this map; they are kept only by server-side
                // code.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjectsBase, cyravik.Data.Dal.Objects>()
                   .ForMember(x => x.ExA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExBA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExDA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExCA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExSA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExNA, opt => { opt.Ignore(); })
                   .ForMember(x => x.ExTA, opt => { opt.Ignore(); })
                   .ForMember(x => x.Updateabspath, opt => { opt.Ignore(); })
                   .ForMember(x => x.Lvl, opt => { opt.Ignore(); })
                   .ForMember(x => x.Versions, opt => { opt.Ignore(); })
                   .ForMember(x => x.RelatedObjects, opt => { opt.Ignore(); })
                   .ForMember(x => x.Aclsecurity, opt => { opt.Ignore(); });
                // Unlike the base DTO map, the typed attribute collections do map from the full
                // DTO, and then go through the attribute converters above.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjects, cyravik.Data.Dal.Objects>()
                  .ForMember(x => x.ExA, opt => { opt.Ignore(); })
                  .ForMember(x => x.Updateabspath, opt => { opt.Ignore(); })
                  .ForMember(x => x.Lvl, opt => { opt.Ignore(); })
                  .ForMember(x => x.Versions, opt => { opt.Ignore(); })
                  .ForMember(x => x.RelatedObjects, opt => { opt.Ignore(); })
                  .ForMember(x => x.AccessRight, opt => { opt.Ignore(); })
                  .ForMember(x => x.Aclsecurity, opt => { opt.Ignore(); });
                // A base DTO mapped to int gives its Objectid, so a list of DTOs can be turned
                // into an id list.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjectsBase, int>().ConstructUsing(src => src.Objectid);
                // The extra members of the full DTO are dropped, and the shared ones are copied by
                // name.
                cfg.CreateMap<cyravik.Contract.Dto.dtoObjects, cyravik.Contract.Dto.dtoObjectsBase>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoNotes, cyravik.Data.Dal.Notes>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoStamps, cyravik.Data.Dal.Stamps>();
                // No member is ignored here, so every Aclsecurity member must have a same-named
                // DTO member for validation to pass.
                cfg.CreateMap<cyravik.Contract.Dto.dtoAclsecurity, cyravik.Data.Dal.Aclsecurity>();


                // The plain model map copies every same-named member.
                cfg.CreateMap<cyravik.Contract.Dto.dtoWorkflowmodel, cyravik.Data.Dal.Workflowmodel>();
                // The full model's Workflowdefinition stays unset after mapping, so the caller has
                // to supply it.
                cfg.CreateMap<cyravik.Contract.Dto.dtoWorkflowmodel, cyravik.Data.Dal.Workflowmodelfull>()
                   .ForMember(x => x.Workflowdefinition, opt => { opt.Ignore(); });
                // The model id becomes a model reference; SetWorkflowModelRegistrations loads it.
                cfg.CreateMap<cyravik.Contract.Dto.dtoWorkflowmodelregistration, cyravik.Data.Dal.Workflowmodelregistration>()
                    .ForMember(x => x.Workflowmodel, opt => { opt.MapFrom(src => new cyravik.Data.Dal.Workflowmodel() { Workflowmodelid = src.Workflowmodel }); });

                // The log entry comes back without its session, which the caller must attach.
                cfg.CreateMap<cyravik.Contract.Dto.dtoBatchimportlog, cyravik.Data.Dal.Batchimportlog>()
                    .ForMember(x => x.Batchimportsession, opt => { opt.Ignore(); });

                // Session state, expiry, connection times and group ids are kept from the target,
                // so a client update cannot change them.
                cfg.CreateMap<cyravik.Contract.Dto.dtoUsersessions, cyravik.Data.Dal.Usersessions>()
                    .ForMember(x => x.Sessionstate, opt => { opt.Ignore(); })
                    .ForMember(x => x.Expires, opt => { opt.Ignore(); })
                    .ForMember(x => x.AuthenticationModuleConfigurationId, opt => { opt.Ignore(); })
                    .ForMember(x => x.LastConnect, opt => { opt.Ignore(); })
                    .ForMember(x => x.LastDisconnect, opt => { opt.Ignore(); })
                    .ForMember(x => x.CurrentExecutionContext, opt => { opt.Ignore(); })
                    .ForMember(x => x.AllUserAndGroupIds, opt => { opt.Ignore(); });


                // The outbound maps had to ignore alias, name, description and the capability
                // flags, so the entities have no members for them. On the way back those DTO
                // values are simply dropped.
                cfg.CreateMap<cyravik.Contract.Dto.dtoAuthenticationmoduleconfiguration, cyravik.Data.Dal.Authenticationmoduleconfiguration>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoOperationpluginconfiguration, cyravik.Data.Dal.Operationpluginconfiguration>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoLookuppluginconfiguration, cyravik.Data.Dal.Lookuppluginconfiguration>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoTwofactorauthenticationpluginconfiguration, cyravik.Data.Dal.Twofactorauthenticationpluginconfiguration>();
                cfg.CreateMap<cyravik.Contract.Dto.dtoCloudservicegatewaypluginconfiguration, cyravik.Data.Dal.Cloudservicegatewaypluginconfiguration>();

                // Recipients are ignored inbound too, so saving a download through this map leaves
                // its recipient list as it was on the target.
                cfg.CreateMap<cyravik.Contract.Dto.dtoDownloads, cyravik.Data.Dal.Downloads>()
                    .ForMember(x => x.DownloadRecipients, opt => { opt.Ignore(); });
                // The parent download is not set from the DTO; the caller links the recipient.
                cfg.CreateMap<cyravik.Contract.Dto.dtoDownloadrecipients, cyravik.Data.Dal.Downloadrecipients>()
                    .ForMember(x => x.Download, opt => { opt.Ignore(); });
                // The recipient reference is likewise left for the caller.
                cfg.CreateMap<cyravik.Contract.Dto.dtoDownloadoperations, cyravik.Data.Dal.Downloadoperations>()
                    .ForMember(x => x.Downloadrecipient, opt => { opt.Ignore(); });


                // Mail and signature settings for the documentation output come from resolvers
                // instead of direct properties.
                cfg.CreateMap<cyravik.Contract.Dto.dtoRegisteredsystems, cyravik.Services.Documentation.Server.ServerDocumentationRegisteredsystem>()
                    .ForMember(x => x.Mailconfiguration, opt => { opt.MapFrom<ResolverHelper.ResolveMailConfiguration>(); })
                    .ForMember(x => x.Signatureconfig, opt => { opt.MapFrom<ResolverHelper.ResolveDigitalSignatureConfiguration>(); });
                // RegionHead and Configuration stay at their defaults, so the documentation code
                // fills them in after mapping.
                cfg.CreateMap<cyravik.Contract.Dto.dtoLookuppluginconfiguration, cyravik.Services.Documentation.Server.ServerDocumentationLookup>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.Configuration, opt => { opt.Ignore(); });
                // Authentication documentation follows the same pattern, with RegionHead and
                // Configuration left for the caller.
                cfg.CreateMap<cyravik.Contract.Dto.dtoAuthenticationmoduleconfiguration, cyravik.Services.Documentation.Server.ServerDocumentationAuthentication>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.Configuration, opt => { opt.Ignore(); });
                // Only RegionHead is ignored here, so Configuration must map by name from the
                // two-factor DTO.
                cfg.CreateMap<cyravik.Contract.Dto.dtoTwofactorauthenticationpluginconfiguration, cyravik.Services.Documentation.Server.ServerDocumentationTwoFactorAuthentication>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); });
                // Template, registration list and headings are not on the model DTO and stay at
                // their defaults for the documentation code.
                cfg.CreateMap<cyravik.Contract.Dto.dtoWorkflowmodel, cyravik.Services.Documentation.Server.ServerDocumentationWorkflow>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.WorkflowTemplate, opt => { opt.Ignore(); })
                    .ForMember(x => x.Workflowmodelregistration, opt => { opt.Ignore(); })
                    .ForMember(x => x.TitleHeadForTemplates, opt => { opt.Ignore(); });
                // Start user, start group and object type stay unset here. The DTO carries only
                // ids, and the documentation code fills in the readable values.
                cfg.CreateMap<cyravik.Contract.Dto.dtoWorkflowmodelregistration, cyravik.Services.Documentation.Server.ServerDocumentationWorkflowmodelregistration>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.Startbyuser, opt => { opt.Ignore(); })
                    .ForMember(x => x.Startbygroup, opt => { opt.Ignore(); })
                    .ForMember(x => x.Objecttype, opt => { opt.Ignore(); });
                // The field name, field id and parsed value are left for the caller, who works
                // them out from the rule item.
                cfg.CreateMap<cyravik.Contract.Dto.dtoConstritems, cyravik.Services.Documentation.Server.ServerDocumentationConstrItem>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.TableListHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.Fieldname, opt => { opt.Ignore(); })
                    .ForMember(x => x.FieldID, opt => { opt.Ignore(); })
                    .ForMember(x => x.ParsedValue, opt => { opt.Ignore(); });
                // Each extended rule element becomes one documentation entry, with the table head
                // and parsed values left unset.
                cfg.CreateMap<cyravik.Contract.Common.dvExtendedRuleElement, cyravik.Services.Documentation.Server.ServerDocumentationExtendedConstrItems>()
                    .ForMember(x => x.TableListHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.ParsedValues, opt => { opt.Ignore(); });
                // Gateway documentation leaves RegionHead and Configuration for the caller.
                cfg.CreateMap<cyravik.Contract.Dto.dtoCloudservicegatewaypluginconfiguration, cyravik.Services.Documentation.Server.ServerDocumentationCloudServiceGateway>()
                    .ForMember(x => x.RegionHead, opt => { opt.Ignore(); })
                    .ForMember(x => x.Configuration, opt => { opt.Ignore(); });

                #endregion

                #region Security
                // A rule access right element maps to the id of its rule, so Constr must be loaded
                // on the source.
                cfg.CreateMap<cyravik.Services.Security.RuleAccessRightElement, int>().ConstructUsing(src => src.Constr.Constrid);
                #endregion

                // The workflow action configuration attribute maps onto the object property type
                // purely by member name.
                cfg.CreateMap<cyravik.Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute, cyravik.Contract.Common.dvObjectProperty>();

            });
            // Fails at startup if any destination member is neither mapped nor ignored, so every
            // new DTO or entity property needs a mapping or an Ignore above before the server will
            // start.
            mapperConfiguration.AssertConfigurationIsValid(); // This will throw an exception if the config is wrong
                                                              // static Mapper instance
            StaticObjects.AutoMapperInstance = new AutoMapper.Mapper(mapperConfiguration);

            // The id is set to auto-increment in the embedded store, so a record inserted with id
            // 0 gets the next number. This registration is global and affects every LiteDB
            // database in the process.
            LiteDB.BsonMapper.Global.Entity<cyravik.Contract.Dto.dtoBatchimportlog>().Id(x => x.Batchimportlogid, true);
            // Logging metadata gets an auto-increment id in the embedded store as well.
            LiteDB.BsonMapper.Global.Entity<cyravik.Contract.Dto.dtoLoggingMetadata>().Id(x => x.Loggingid, true);

            // Secured content settings are keyed by SettingId with auto-increment in the embedded
            // store.
            LiteDB.BsonMapper.Global.Entity<cyravik.Services.Helper.SecuredContent.EncryptedSecuredContentSettings>().Id(x => x.SettingId, true);
        }
    }
}
