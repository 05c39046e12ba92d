using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.SecurityFunctions;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class SecurityTests
    {
        private const int FullRights = 16777215;
        private readonly ServerHost _host;

        public SecurityTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The administrator gives the tests' group access to a folder and its two children and
        /// denies one child to one user: that user lists only the other child and may not open
        /// the denied one.
        /// </summary>
        [Fact]
        public void ObjectDeniedToAUserIsMissingFromItsListAndRefused()
        {
            string name = TestUsers.Create(_host, "acl.denied");
            int group = TestUsers.GroupId(_host);
            int user = Convert.ToInt32(_host.Scalar("select objectid from dwadmin.objects where objecttype = 1 and name = 'acl.denied'"));
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int folder, allowed, denied;
            using (var client = _host.Client())
            {
                folder = Save(client, admin, "ACL folder", 0);
                allowed = Save(client, admin, "ACL allowed", folder);
                denied = Save(client, admin, "ACL denied", folder);
                client.Send<SetAclsResponse>(new SetAcls
                {
                    SessionGuid = admin,
                    AclList = new List<dtoAclsecurity> { Acl(folder, group, FullRights), Acl(allowed, group, FullRights), Acl(denied, group, FullRights), Acl(denied, user, 0) }
                });
            }

            var login = TestUsers.Login(_host, name);
            var session = Guid.Parse(login.Usersession.Sessionguid);
            try
            {
                using (var client = _host.Client())
                {
                    var list = client.Send<GetListResponse>(new GetList { SessionGuid = session, Root = folder });
                    Assert.Equal(new[] { allowed }, list.ResultList.Select(o => o.Objectid).ToArray());
                    Assert.Equal(allowed, client.Send<GetObjectResponse>(new GetObject { SessionGuid = session, ObjectId = allowed }).ResultObject.Objectid);

                    var refused = Assert.Throws<WebServiceException>(() => client.Send<GetObjectResponse>(new GetObject { SessionGuid = session, ObjectId = denied }));
                    Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
                }
            }
            finally
            {
                TestUsers.Logout(_host, login);
            }
        }

        private static int Save(JsonServiceClient client, Guid session, string name, int parent)
        {
            return client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Name = name, Objecttype = 4, Parentobject = parent, Systemreference = 1 } }).SavedObject.Objectid;
        }

        private static dtoAclsecurity Acl(int obj, int userOrGroup, int right)
        {
            return new dtoAclsecurity { Secobject = obj, Secuser = userOrGroup, Secright = right, Validfrom = DateTime.Now.AddDays(-1), Validto = DateTime.Now.AddYears(1) };
        }
    }
}
