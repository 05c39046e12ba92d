using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Data.Dal;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using NHibernate.Transform;
using Xunit;

/// <summary>
/// One DatabaseFixture, and so one database, is shared by every test in this class. Each test
/// creates its own rows and picks its own system references or ids (901, 911, the saved root), so
/// rows from the other tests do not change its counts.
/// </summary>
public class DataTests : IClassFixture<DatabaseFixture>
{
    private readonly DatabaseFixture _db;

    public DataTests(DatabaseFixture db)
    {
        _db = db;
    }

    [Fact]
    public void EveryMappingLoadsAndMatchesTheScriptedSchema()
    {
        // The factory was built from all embedded mappings; the validator compares every mapped
        // table and column with the database the script created.
        Assert.NotNull(_db.SessionFactory);
        // Validate throws if a mapped table or column is missing from the database or does not
        // match it, so the test fails without any further assert.
        new SchemaValidator(_db.Configuration).Validate();
    }

    [Fact]
    public void ObjectWithExtendedAttributesOfEachKindRoundTrips()
    {
        int objectId;
        var date = new DateTime(2024, 5, 17, 8, 30, 0);
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            // The object below takes the type's id as a plain int rather than a reference, so the
            // type is saved before the object is built.
            var type = new Objecttypes { Name = "Invoice", Typeidentifier = "D" };
            s.Save(type);
            // Load returns proxies without querying, so field types 1 to 6 must already exist as
            // rows. defs[i] gets field type i + 1 and the name "Field" + (i + 1), which makes
            // defs[4] "Field5".
            var defs = Enumerable.Range(1, 6).Select(i => new Objecttypedefinition
            {
                Objecttype = type,
                Fieldtype = s.Load<Fieldtypes>(i),
                Fieldname = "Field" + i
            }).ToList();
            // The definitions are saved ahead of the object because they are the keys of its
            // attribute maps.
            defs.ForEach(d => s.Save(d));

            var o = NewObject("Invoice 4711", 0, type.Objecttypeid, 1);
            o.ExSA.Add(defs[0], new Extendedstringattributes { Object = o, Objecttypedefinition = defs[0], Value = "ACME" });
            o.ExNA.Add(defs[1], new Extendednumericattributes { Object = o, Objecttypedefinition = defs[1], Value = 42 });
            o.ExDA.Add(defs[2], new Extendeddatetimeattributes { Object = o, Objecttypedefinition = defs[2], Value = date });
            o.ExCA.Add(defs[3], new Extendedcurrencyattributes { Object = o, Objecttypedefinition = defs[3], Value = 19.99 });
            o.ExBA.Add(defs[4], new Extendedboolattributes { Object = o, Objecttypedefinition = defs[4], Value = true });
            // 5000 characters checks that the text attribute keeps a long value whole; only the
            // length is compared after reloading.
            o.ExTA.Add(defs[5], new Extendedtextattributes { Object = o, Objecttypedefinition = defs[5], Value = new string('x', 5000) });
            s.Save(o);
            tx.Commit();
            objectId = o.Objectid;
        }

        // A new session, so the values are read back from the database and not from the first
        // session's cache.
        using (ISession s = _db.SessionFactory.OpenSession())
        {
            var o = s.Get<Objects>(objectId);
            Assert.Equal("Invoice 4711", o.Name);
            Assert.Equal("ACME", o.ExSA.Values.Single().Value);
            Assert.Equal(42, o.ExNA.Values.Single().Value);
            Assert.Equal(date, o.ExDA.Values.Single().Value);
            Assert.Equal(19.99, o.ExCA.Values.Single().Value);
            Assert.Equal(true, o.ExBA.Values.Single().Value);
            Assert.Equal(5000, ((string)o.ExTA.Values.Single().Value).Length);
            // The maps are keyed by their definition, ExA by the definition's id.
            Assert.Equal("Field5", o.ExBA.Keys.Single().Fieldname);
            // ExA gathers all six attributes, one for each kind, in a single map.
            Assert.Equal(6, o.ExA.Count);
            // Same works because one session hands out a single instance per row, whichever map it
            // is reached through.
            Assert.Same(o.ExNA.Values.Single(), o.ExA[o.ExNA.Keys.Single().Objecttypedefinitionid]);
        }
    }

    [Fact]
    public void MyworkspaceEntryRoundTripsByItsCompositeKey()
    {
        var added = new DateTime(2024, 1, 2, 3, 4, 5);
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            // Object and User together form the key. Two rows for the same user must both save.
            s.Save(new Myworkspace { Object = 501, User = 77, Dateadded = added });
            s.Save(new Myworkspace { Object = 502, User = 77, Dateadded = added.AddDays(1) });
            tx.Commit();
        }
        using (ISession s = _db.SessionFactory.OpenSession())
        {
            // The composite key is passed as an instance carrying only the key parts; Dateadded is
            // not part of the key.
            var entry = s.Get<Myworkspace>(new Myworkspace { Object = 502, User = 77 });
            Assert.Equal(added.AddDays(1), entry.Dateadded);
            // Same object but another user gives no row, which shows User is part of the key.
            Assert.Null(s.Get<Myworkspace>(new Myworkspace { Object = 502, User = 78 }));
        }
    }

    [Fact]
    public void GetRootLevelListsChildrenAndLinkedObjects()
    {
        int root, linked;
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            // Types 3 and 4 are the ones listed in the queries. The child of type 9 and the
            // flagged child are both filtered out, which leaves 3 rows.
            var folder = NewObject("Folder", 0, 3, 1);
            s.Save(folder);
            root = folder.Objectid;
            s.Save(NewObject("Child 1", root, 3, 1));
            s.Save(NewObject("Child 2", root, 4, 1));
            var deleted = NewObject("Deleted child", root, 4, 1);
            deleted.Deleteflag = 1;
            s.Save(deleted);
            s.Save(NewObject("Other type", root, 9, 1));
            var elsewhere = NewObject("Elsewhere", 0, 4, 1);
            s.Save(elsewhere);
            linked = elsewhere.Objectid;
            // This relation is the only thing that puts "Elsewhere" into the folder's root level,
            // since its own parent is 0.
            s.Save(new Objectrelations { Sourceobject = folder, Relatedobject = elsewhere, Relationtype = 1, Datecreated = DateTime.Now, Usercreated = 1 });
            tx.Commit();
        }

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            // The statements of 036's BusinessBrowsing.GetObjectsForRoot (count and list).
            var count = s.CreateSQLQuery(@"SELECT COUNT(*) FROM dwadmin.getrootlevel(:root) 
                        WHERE deleteflag<=:deleteFlag
                        AND objecttype IN (:otlist)")
                .SetInt32("root", root).SetInt32("deleteFlag", 0).SetParameterList("otlist", new[] { 3, 4 })
                .UniqueResult();
            // {obj.*} and {obj} are expanded by NHibernate into the mapped columns for AddEntity.
            // The parameters are named, so the order of the Set calls does not matter.
            IList<Objects> list = s.CreateSQLQuery(@"SELECT {obj.*} FROM dwadmin.getrootlevel(:root) {obj} 
                        WHERE obj.deleteflag<=:deleteFlag 
                        AND obj.objecttype IN (:otlist) ORDER BY obj.Name ASC")
                .AddEntity("obj", typeof(Objects))
                .SetInt32("deleteFlag", 0).SetInt32("root", root).SetParameterList("otlist", new[] { 3, 4 })
                .List<Objects>();

            // 3 = Child 1 + Child 2 + the linked "Elsewhere".
            Assert.Equal(3, Convert.ToInt32(count));
            Assert.Equal(new[] { "Child 1", "Child 2", "Elsewhere" }, list.Select(o => o.Name));
            // Only the linked object has another parent, which is how browsing tells links apart.
            Assert.Equal(new[] { linked }, list.Where(o => o.Parentobject != root).Select(o => o.Objectid));
        }
    }

    [Fact]
    public void GetDeleteListHoldsTheFlaggedObjectsOfOneSystem()
    {
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            // In system 901 only A and D are flagged. B is not flagged and C belongs to 902, so
            // the count is 2.
            foreach (var (name, system, flag) in new[] { ("A", 901, 1), ("B", 901, 0), ("C", 902, 1), ("D", 901, 1) })
            {
                var o = NewObject(name, 0, 4, system);
                o.Deleteflag = flag;
                s.Save(o);
            }
            tx.Commit();
        }

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            // The statements of 036's BusinessObjectDelete.GetDeleteList.
            var count = s.CreateSQLQuery("SELECT COUNT(*) FROM dwadmin.getdeletelist(:sysRef)")
                .SetInt32("sysRef", 901).UniqueResult();
            IList<Objects> list = s.CreateSQLQuery("SELECT {obj.*} FROM dwadmin.getdeletelist(:sysRef) {obj} ORDER BY obj.Name DESC")
                .AddEntity("obj", typeof(Objects))
                .SetInt32("sysRef", 901)
                .List<Objects>();

            Assert.Equal(2, Convert.ToInt32(count));
            // ORDER BY Name DESC turns A, D into D, A.
            Assert.Equal(new[] { "D", "A" }, list.Select(o => o.Name));
        }
    }

    [Fact]
    public void GetLoginAllowedNamesWhatBlocksAUserOrGroup()
    {
        const int system = 911;
        var ids = new Dictionary<string, int>();
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            // Both definitions use field type 5, the type the bool attributes use. Type 1 objects
            // get the user definition and type 2 objects the group definition.
            var userAllow = new Objecttypedefinition { Objecttype = s.Load<Objecttypes>(1), Fieldtype = s.Load<Fieldtypes>(5), Fieldname = "AllowLogin" };
            var groupAllow = new Objecttypedefinition { Objecttype = s.Load<Objecttypes>(2), Fieldtype = s.Load<Fieldtypes>(5), Fieldname = "AllowLogin" };
            s.Save(userAllow);
            s.Save(groupAllow);

            // A null allow saves no attribute at all, which is different from an attribute holding
            // false.
            Objects Add(string name, int type, int parent, bool? allow, DateTime? validUntil = null)
            {
                var o = NewObject(name, parent, type, system);
                o.Validuntil = validUntil;
                var def = type == 1 ? userAllow : groupAllow;
                if (allow.HasValue)
                    o.ExBA.Add(def, new Extendedboolattributes { Object = o, Objecttypedefinition = def, Value = allow.Value });
                s.Save(o);
                ids[name] = o.Objectid;
                return o;
            }
            var open = Add("Open group", 2, 0, true);
            var closed = Add("Closed group", 2, 0, false);
            Add("Member", 1, open.Objectid, true);
            Add("Member of closed", 1, closed.Objectid, true);
            // Validuntil one day in the past makes this member expired.
            Add("Expired member", 1, open.Objectid, true, DateTime.Now.AddDays(-1));
            Add("Without flag", 1, open.Objectid, null);
            // Parent -1 gives a user that belongs to no group.
            Add("Without group", 1, -1, true);
            tx.Commit();
        }

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            // As 036's BusinessUserFunctions reads it.
            var rows = s.CreateSQLQuery("SELECT * FROM dwadmin.getloginallowed(:systemreference)")
                .SetParameter("systemreference", system)
                .SetResultTransformer(Transformers.AliasToBean<LoginAllowedBean>())
                .List<LoginAllowedBean>()
                .ToDictionary(r => r.Name);

            // All seven objects of system 911 come back, the groups as well as the users.
            Assert.Equal(7, rows.Count);
            // A restricting object of 0 means nothing blocks the entry.
            Assert.Equal((1, 0), (rows["Open group"].Loginallowed, rows["Open group"].Restrictingobject));
            Assert.Equal((0, ids["Closed group"]), (rows["Closed group"].Loginallowed, rows["Closed group"].Restrictingobject));
            Assert.Equal((1, 0), (rows["Member"].Loginallowed, rows["Member"].Restrictingobject));
            Assert.Equal((0, ids["Closed group"]), (rows["Member of closed"].Loginallowed, rows["Member of closed"].Restrictingobject));
            Assert.Equal("Closed group", rows["Member of closed"].Restrictingobjectname);
            // An expired member is blocked by itself, not by its group.
            Assert.Equal((0, ids["Expired member"]), (rows["Expired member"].Loginallowed, rows["Expired member"].Restrictingobject));
            Assert.Equal(0, rows["Without flag"].Loginallowed);
            Assert.Equal((1, ids["Without group"]), (rows["Without group"].Loginallowed, rows["Without group"].Objectid));
            Assert.Equal(1, rows["Member"].Objecttype);
        }
    }

    /// <summary>
    /// This sets every column that the tests do not vary, so each test states only name, parent,
    /// type and system.
    /// </summary>
    private static Objects NewObject(string name, int parent, int type, int system)
    {
        return new Objects
        {
            Name = name,
            Parentobject = parent,
            Objecttype = type,
            Systemreference = system,
            Deleteflag = 0,
            Datecreated = DateTime.Now,
            Usercreated = 1,
            Createdusername = "tester"
        };
    }

    /// <summary>The shape 036's BusinessUserFunctions.LoginAllowedBean gives the rows.</summary>
    internal class LoginAllowedBean
    {
        /// <summary>
        /// AliasToBean fills these properties from the result columns of the same name, so the
        /// names and types follow the function's columns.
        /// </summary>
        internal int Objectid { get; set; }
        internal string Name { get; set; }
        internal int Objecttype { get; set; }
        internal int Loginallowed { get; set; }
        internal int Restrictingobject { get; set; }
        internal string Restrictingobjectname { get; set; }
    }
}
