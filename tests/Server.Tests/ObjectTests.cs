using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.ObjectRelations;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class ObjectTests
    {
        private readonly ServerHost _host;

        public ObjectTests(ServerHost host)
        {
            _host = host;
        }

        private Guid AdminSession()
        {
            return Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
        }

        private static dtoObjects Save(JsonServiceClient client, Guid session, dtoObjects obj)
        {
            return client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = obj }).SavedObject;
        }

        private static dtoObjects Folder(string name, int parent)
        {
            return new dtoObjects { Name = name, Objecttype = 4, Parentobject = parent, Systemreference = 1 };
        }

        /// <summary>
        /// ContractNo goes into ExSA keyed by its field definition id. A null contractNo leaves the
        /// required field empty.
        /// </summary>
        private static dtoObjects Contract(int type, int parent, string contractNo)
        {
            int field = FieldId(type, "ContractNo");
            return new dtoObjects { Name = "Contract " + contractNo, Objecttype = type, Parentobject = parent, Systemreference = 1, ExSA = new Dictionary<int, dtoExtendedstringattributes> { { field, new dtoExtendedstringattributes { Objecttypedefinition = field, Value = contractNo } } } };
        }

        /// <summary>
        /// Static and shared by the tests. Keys are "type/fieldname", for example "17/ContractNo"
        /// for type 17.
        /// </summary>
        private static Dictionary<string, int> _fields;

        private static int FieldId(int type, string name)
        {
            return _fields[type + "/" + name];
        }

        /// <summary>
        /// Each call creates a new type and reads the ids of its two fields from the database.
        /// FieldId only knows types made here.
        /// </summary>
        private int ContractType()
        {
            int type = TestTypes.Create(_host, "Contract", "C");
            if (_fields == null)
                _fields = new Dictionary<string, int>();
            foreach (var name in new[] { "ContractNo", "Amount" })
                _fields[type + "/" + name] = Convert.ToInt32(_host.Scalar("select objecttypedefinitionid from dwadmin.objecttypedefinition where objecttype = @p0 and fieldname = @p1", type, name));
            return type;
        }

        [Fact]
        public void TreeAndListBelowTheRoot()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var folder = Save(client, session, Folder("Tree folder", 0));
                var child = Save(client, session, Folder("Tree child", folder.Objectid));

                // Root 0 is the top level, and the new folder must be among its entries.
                var tree = client.Send<GetTreeResponse>(new GetTree { SessionGuid = session, Root = 0 });
                Assert.Contains(tree.ResultList, o => o.Objectid == folder.Objectid);
                var list = client.Send<GetListResponse>(new GetList { SessionGuid = session, Root = folder.Objectid });
                // The list holds only the folder's direct child.
                Assert.Equal(new[] { child.Objectid }, list.ResultList.Select(o => o.Objectid).ToArray());
            }
        }

        /// <summary>The type's required field left empty is refused; filled, the object is saved and its properties edited.</summary>
        [Fact]
        public void ObjectOfATypeIsCreatedAndItsPropertiesSet()
        {
            int type = ContractType();
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var missing = Assert.Throws<WebServiceException>(() => Save(client, session, Contract(type, 0, null)));
                Assert.Equal("RequiredFieldMissingException", missing.ErrorCode);

                var saved = Save(client, session, Contract(type, 0, "C-1"));
                var properties = client.Send<GetObjectPropertiesResponse>(new GetObjectProperties { SessionGuid = session, ObjectId = saved.Objectid, Purpose = GetObjectProperties.RequestPurpose.DisplayObject }).ObjectPropertyList;
                Assert.Equal("C-1", properties.Single(p => p.FieldName == "ContractNo").FieldValueString);

                // The object's id and type are sent as standard properties along with the changed
                // field.
                var changes = new List<dvObjectProperty>
                {
                    new dvObjectProperty { FieldId = (int)dvStandardField.Object_ID, FieldName = "OBJ_OBJECTID", FieldType = "N", FieldValueNumeric = saved.Objectid },
                    new dvObjectProperty { FieldId = (int)dvStandardField.Object_Objecttype, FieldName = "OBJ_OBJECTTYPE", FieldType = "N", FieldValueNumeric = type },
                    new dvObjectProperty { FieldId = FieldId(type, "Amount"), FieldName = "Amount", FieldType = "N", FieldValueNumeric = 250 }
                };
                client.Send<SetObjectPropertiesResponse>(new SetObjectProperties { SessionGuid = session, ObjectPropertyList = changes });
                // The new value is checked in the database row for this object and field.
                Assert.Equal(250, Convert.ToInt32(_host.Scalar("select value from dwadmin.extendednumericattributes where object = @p0 and objecttypedefinition = @p1", saved.Objectid, FieldId(type, "Amount"))));
            }
        }

        [Fact]
        public void ObjectIsMovedAndItsTypeChanged()
        {
            int type = ContractType();
            // A second type with the same field names, so ContractNo can carry over to it.
            int otherType = ContractType();
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var target = Save(client, session, Folder("Move target", 0));
                var obj = Save(client, session, Contract(type, 0, "C-2"));

                client.Send<SetParentResponse>(new SetParent { SessionGuid = session, ObjectIds = new List<int> { obj.Objectid }, NewParentObject = target.Objectid });
                Assert.Equal(target.Objectid, _host.Scalar("select parentobject from dwadmin.objects where objectid = @p0", obj.Objectid));

                // With the ChangeType purpose and the target type, the properties come back in
                // NewObjectPropertyList. ContractNo must keep 'C-2'.
                var properties = client.Send<GetObjectPropertiesResponse>(new GetObjectProperties { SessionGuid = session, ObjectId = obj.Objectid, ObjectTypeId = otherType, Purpose = GetObjectProperties.RequestPurpose.ChangeType }).NewObjectPropertyList;
                Assert.Equal("C-2", properties.Single(p => p.FieldName == "ContractNo").FieldValueString);
                var changed = client.Send<ChangeTypeResponse>(new ChangeType { SessionGuid = session, ObjectPropertyList = properties, TypeChangeComment = "test" });
                Assert.Equal(otherType, changed.ObjectsElement.Objecttype);
                Assert.Equal(otherType, _host.Scalar("select objecttype from dwadmin.objects where objectid = @p0", obj.Objectid));
            }
        }

        [Fact]
        public void DeleteFlagIsSetAndRemoved()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var obj = Save(client, session, Folder("Flagged", 0));
                // The same element list both sets and removes the flag.
                var element = new List<dvDeleteFlagElement> { new dvDeleteFlagElement { ObjectId = obj.Objectid, DeleteReason = dvDeleteReason.Test } };

                client.Send<SetDeleteFlagResponse>(new SetDeleteFlag { SessionGuid = session, DeleteFlagElements = element });
                Assert.Equal(1, _host.Scalar("select deleteflag from dwadmin.objects where objectid = @p0", obj.Objectid));
                client.Send<RemoveDeleteFlagResponse>(new RemoveDeleteFlag { SessionGuid = session, DeleteFlagElements = element });
                Assert.Equal(0, _host.Scalar("select deleteflag from dwadmin.objects where objectid = @p0", obj.Objectid));
            }
        }

        /// <summary>
        /// A document checked out (the check-out state set as the document download leaves it) is
        /// released by Unlock; unlocking it again is refused.
        /// </summary>
        [Fact]
        public void CheckedOutDocumentIsUnlocked()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var document = Save(client, session, new dtoObjects { Name = "Checked out", Objecttype = 3, Parentobject = 0, Systemreference = 1 });
                // Sets status bit 1 and a check-out user directly. 'returning objectid' gives
                // Scalar a value to return.
                _host.Scalar("update dwadmin.objects set status = status | 1, checkoutuser = 4, checkoutlocation = 'test' where objectid = @p0 returning objectid", document.Objectid);

                client.Send<UnlockResponse>(new Unlock { SessionGuid = session, ObjectId = document.Objectid });
                // Bit 1 must be clear after Unlock.
                Assert.Equal(0, _host.Scalar("select status & 1 from dwadmin.objects where objectid = @p0", document.Objectid));
                // A second Unlock on a document no longer checked out must be refused.
                var again = Assert.Throws<WebServiceException>(() => client.Send<UnlockResponse>(new Unlock { SessionGuid = session, ObjectId = document.Objectid }));
                Assert.Equal("UnlockException", again.ErrorCode);
            }
        }

        [Fact]
        public void TwoObjectsAreRelated()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var source = Save(client, session, Folder("Relation source", 0));
                var related = Save(client, session, Folder("Relation target", 0));

                client.Send<SetObjectRelationsResponse>(new SetObjectRelations { SessionGuid = session, SourceObjectId = source.Objectid, RelatedObjectIds = new List<int> { related.Objectid } });
                var relations = client.Send<GetObjectRelationsResponse>(new GetObjectRelations { SessionGuid = session, ObjectId = source.Objectid, IncludeLinksFromObject = true });
                Assert.Equal(new[] { related.Objectid }, relations.ResultList.Select(o => o.Objectid).ToArray());
            }
        }

        /// <summary>An edited object is edited again as GetObject returns it; a copy taken before another edit is refused.</summary>
        [Fact]
        public void ObjectIsEditedAgainAndAStaleCopyRefused()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var folder = Save(client, session, Folder("Edited", 0));
                // Each call fetches a fresh copy carrying the current edit date.
                Func<dtoObjects> get = () => client.Send<GetObjectResponse>(new GetObject { SessionGuid = session, ObjectId = folder.Objectid }).ResultObject;
                var first = get();
                first.Description = "first edit";
                Save(client, session, first);
                var second = get();
                second.Description = "second edit";
                Save(client, session, second);
                Assert.Equal("second edit", _host.Scalar("select description from dwadmin.objects where objectid = @p0", folder.Objectid));

                // The other edit falls in a later second than the stale copy's date.
                var stale = get();
                var edited = (DateTime)_host.Scalar("select dateedited from dwadmin.objects where objectid = @p0", folder.Objectid);
                // DateTime.Now is compared with the stored edit date, so both must be in the same
                // time zone.
                ServerHost.WaitFor(() => DateTime.Now >= edited.AddSeconds(1));
                var other = get();
                other.Description = "other edit";
                Save(client, session, other);
                stale.Description = "stale edit";
                // stale was read before the other edit, so the save is refused and the database
                // keeps 'other edit'.
                var refused = Assert.Throws<WebServiceException>(() => Save(client, session, stale));
                Assert.Equal("ObjectModifiedException", refused.ErrorCode);
                Assert.Equal("other edit", _host.Scalar("select description from dwadmin.objects where objectid = @p0", folder.Objectid));
            }
        }

        /// <summary>A folder moved below its own child is refused (the child's stored path names the folder).</summary>
        [Fact]
        public void FolderIsNotMovedBelowItsChild()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var folder = Save(client, session, Folder("Moved folder", 0));
                var child = Save(client, session, Folder("Its child", folder.Objectid));

                // The move would place the folder below itself, so it is refused and the parent
                // stays 0.
                var error = Assert.Throws<WebServiceException>(() => client.Send<SetParentResponse>(new SetParent { SessionGuid = session, ObjectIds = new List<int> { folder.Objectid }, NewParentObject = child.Objectid }));
                Assert.Equal("InvalidObjectOperationException", error.ErrorCode);
                Assert.Equal(0, _host.Scalar("select parentobject from dwadmin.objects where objectid = @p0", folder.Objectid));
            }
        }

        /// <summary>Displaying an edited folder and document lists their fixed fields with their values: name, description and dates.</summary>
        [Fact]
        public void DisplayedFolderAndDocumentListTheirFixedFields()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                // 4 is the type Folder() uses, and 3 the type of the document in
                // CheckedOutDocumentIsUnlocked.
                foreach (int type in new[] { 4, 3 })
                {
                    var saved = Save(client, session, new dtoObjects { Name = "Shown " + type, Objecttype = type, Parentobject = 0, Systemreference = 1 });
                    saved.Description = "Shown description";
                    // Saved a second time, so the object has been edited before it is displayed.
                    saved = Save(client, session, saved);
                    var properties = client.Send<GetObjectPropertiesResponse>(new GetObjectProperties { SessionGuid = session, ObjectId = saved.Objectid, Purpose = GetObjectProperties.RequestPurpose.DisplayObject }).ObjectPropertyList;
                    Assert.Equal("Shown " + type, properties.Single(p => p.FieldName == "OBJ_NAME").FieldValueString);
                    Assert.Equal("Shown description", properties.Single(p => p.FieldName == "OBJ_DESCRIPTION").FieldValueString);
                    Assert.NotNull(properties.Single(p => p.FieldName == "OBJ_DATECREATED").FieldValueDateTime);
                    Assert.NotNull(properties.Single(p => p.FieldName == "OBJ_DATEEDITED").FieldValueDateTime);
                }
            }
        }

        /// <summary>A folder's child flagged as deleted is left out of the folder's list, and listed again when deleted objects are asked for.</summary>
        [Fact]
        public void DeletedChildIsListedOnlyWhenDeletedObjectsAreShown()
        {
            var session = AdminSession();
            using (var client = _host.Client())
            {
                var folder = Save(client, session, Folder("Deleted child's folder", 0));
                var kept = Save(client, session, Folder("Kept child", folder.Objectid));
                var deleted = Save(client, session, Folder("Deleted child", folder.Objectid));
                client.Send<SetDeleteFlagResponse>(new SetDeleteFlag { SessionGuid = session, DeleteFlagElements = new List<dvDeleteFlagElement> { new dvDeleteFlagElement { ObjectId = deleted.Objectid, DeleteReason = dvDeleteReason.Test } } });

                var list = client.Send<GetListResponse>(new GetList { SessionGuid = session, Root = folder.Objectid });
                Assert.Equal(new[] { kept.Objectid }, list.ResultList.Select(o => o.Objectid).ToArray());
                // ShowDeleted adds the flagged child. The ids are sorted because the list order is
                // not part of the check.
                list = client.Send<GetListResponse>(new GetList { SessionGuid = session, Root = folder.Objectid, BrowseMode = dvBrowseMode.ShowDeleted });
                Assert.Equal(new[] { kept.Objectid, deleted.Objectid }, list.ResultList.Select(o => o.Objectid).OrderBy(id => id).ToArray());
            }
        }
    }
}
