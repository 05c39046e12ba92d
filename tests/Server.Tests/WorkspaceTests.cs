using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ChatFunctions;
using cyravik.Contract.Operations.DashboardFunctions;
using cyravik.Contract.Operations.FavoritesFunctions;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The "server" collection shares one ServerHost with other test classes, so these tests run
    /// one at a time against the same server and database.
    /// </summary>
    [Collection("server")]
    public class WorkspaceTests
    {
        private readonly ServerHost _host;

        public WorkspaceTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Creates a top-level object of type 4 under system reference 1 and returns the id the
        /// server assigned. Each test makes its own object so it does not depend on data from other
        /// tests.
        /// </summary>
        private int NewFolder(JsonServiceClient client, Guid session, string name)
        {
            return client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = name } }).SavedObject.Objectid;
        }

        [Fact]
        public void FavoritesAreAddedListedAndRemoved()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                int folder = NewFolder(client, admin, "Favorite folder");
                client.Send<AddToFavoritesResponse>(new AddToFavorites { SessionGuid = admin, ObjectIds = new List<int> { folder } });
                Assert.Contains(client.Send<GetFavoritesResponse>(new GetFavorites { SessionGuid = admin }).ResultList, x => x.Objectid == folder);

                client.Send<RemoveFromFavoritesResponse>(new RemoveFromFavorites { SessionGuid = admin, ObjectIds = new List<int> { folder } });
                // The favorites list can come back null once nothing is left, so an empty list is
                // put in its place before DoesNotContain.
                Assert.DoesNotContain(client.Send<GetFavoritesResponse>(new GetFavorites { SessionGuid = admin }).ResultList ?? new List<dtoObjectsBase>(), x => x.Objectid == folder);
            }
        }

        [Fact]
        public void MyWorkspaceItemsAreAddedListedAndRemoved()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                int folder = NewFolder(client, admin, "Workspace kangaroo");
                var added = client.Send<AddToMyWorkspaceResponse>(new AddToMyWorkspace { SessionGuid = admin, ObjectIds = new List<int> { folder } });
                Assert.Contains(added.AddedObjectsList, x => x.Objectid == folder);
                Assert.Contains(client.Send<GetMyWorkspaceResponse>(new GetMyWorkspace { SessionGuid = admin }).ResultList, x => x.Objectid == folder);


                client.Send<RemoveFromMyWorkspaceResponse>(new RemoveFromMyWorkspace { SessionGuid = admin, ObjectIds = new List<int> { folder } });
                // The same null guard as for favorites.
                Assert.DoesNotContain(client.Send<GetMyWorkspaceResponse>(new GetMyWorkspace { SessionGuid = admin }).ResultList ?? new List<dtoObjectsBase>(), x => x.Objectid == folder);
            }
        }

        [Fact]
        public void HistoryShowsTheCreationAndTheChangeOfAnObject()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // The saved object is sent back with a changed description so the history holds an
                // edit after the creation.
                var saved = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "History folder" } }).SavedObject;
                saved.Description = "Changed";
                client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = saved });

                var history = client.Send<GetHistoryResponse>(new GetHistory { SessionGuid = admin, ObjectId = saved.Objectid }).ResultList;
                Assert.Contains(history, x => x.Loggingevent == (int)dvEvent.CreateNewObject);
                // Either edit event is accepted, because this test does not decide which one the
                // server logs for a description change.
                Assert.Contains(history, x => x.Loggingevent == (int)dvEvent.EditObjectDetails || x.Loggingevent == (int)dvEvent.EditObjectEntry);
            }
        }

        [Fact]
        public void DashboardShowsCountersAndRecentlyEditedObjects()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                int folder = NewFolder(client, admin, "Dashboard folder");
                var dashboard = client.Send<GetDashboardResponse>(new GetDashboard { SessionGuid = admin });
                // Only the keys are checked. The counter values depend on what other tests have
                // done on the shared database.
                Assert.Contains("MyTotalOpenTasks", dashboard.Counters.Keys);
                Assert.Contains("TotalImportsLast7d", dashboard.Counters.Keys);

                // The recently edited list can lag behind the save, so it is polled until the new
                // folder shows up instead of being read once.
                var content = SearchTests.Poll(() => client.Send<GetDashboardContentResponse>(new GetDashboardContent { SessionGuid = admin, DashboardContentType = dvDashboardType.MyRecentlyEditedObjects }),
                    r => r.MyRecentlyEditedObjectsList != null && r.MyRecentlyEditedObjectsList.Any(x => x.Objectid == folder));
                Assert.Contains(content.MyRecentlyEditedObjectsList, x => x.Objectid == folder);
            }
        }

        /// <summary>A chat message the administrator sends to a user reaches that user's session on /event-stream.</summary>
        [Fact]
        public void ChatMessageReachesTheRecipientsEventStream()
        {
            string name = SearchUsers.Create(_host, "chatter");
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            var received = new System.Collections.Concurrent.BlockingCollection<ServerEventMessage>();
            var connected = new System.Threading.ManualResetEventSlim();
            using (var events = new ServerEventsClient(_host.BaseUrl) { ServiceClient = _host.Client() })
            using (var client = _host.Client())
            {
                // The login goes through the event client's own service client, so the stream
                // opens with the user's session rather than the administrator's.
                var login = events.ServiceClient.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = SearchUsers.Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                events.OnConnect = c => connected.Set();
                events.OnMessage = m => received.Add(m);
                events.Start();
                // The message is sent only after OnConnect has fired; a message sent before the
                // subscription exists could be missed.
                Assert.True(connected.Wait(TimeSpan.FromSeconds(30)));

                client.Send<ChatResponse>(new Chat { SessionGuid = admin, ChatRecipientUser = login.Usersession.User, ChatMessage = "Hello chatter" });

                ServerEventMessage message;
                // Other messages can arrive before the chat message and are skipped. Any single
                // wait with no message fails the test after 30 seconds.
                do
                {
                    Assert.True(received.TryTake(out message, TimeSpan.FromSeconds(30)));
                }
                while (message.Selector != "cmd.sendChat");
                // The logout comes before the assertion, so the user's session ends even when the
                // message text does not match.
                SearchUsers.Logout(_host, login);
                Assert.Contains("Hello chatter", message.Json);
            }
        }

        /// <summary>
        /// The session checker disconnects a session idle for longer than its disconnection interval
        /// (20 minutes by default; the idle time is set back in the database), after which it is refused.
        /// </summary>
        [Fact]
        public void SessionCheckerEndsAnIdleSession()
        {
            string name = SearchUsers.Create(_host, "idler");
            var login = SearchUsers.Login(_host, name);
            string guid = login.Usersession.Sessionguid;
            // Moving lastactivity back 30 minutes puts the session past the 20-minute default
            // without waiting in real time.
            _host.Scalar("update dwadmin.usersessions set lastactivity = now() - interval '30 minutes' where sessionguid = @p0", guid);

            // The test is done once the row is gone (null) or its state is 0. coalesce turns a
            // null sessionstate into -1, so a null column is not mistaken for a missing row.
            SearchTests.Poll(() => _host.Scalar("select coalesce(sessionstate, -1) from dwadmin.usersessions where sessionguid = @p0", guid), state => state == null || Convert.ToInt32(state) == 0);

            using (var client = _host.Client())
                Assert.Throws<WebServiceException>(() => client.Send<GetFavoritesResponse>(new GetFavorites { SessionGuid = Guid.Parse(guid) }));
        }

        [Fact]
        public void UserSettingIsSetAndRead()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // A key used only by this test keeps the filter from matching other settings.
                // Single fails if the set produced a duplicate.
                client.Send<SetUserSettingResponse>(new SetUserSetting { SessionGuid = admin, UserSetting = new dtoUsersettings { Settingkey = "WorkspaceTests.Layout", Settingtext = "compact" } });
                var settings = client.Send<GetUserSettingsResponse>(new GetUserSettings { SessionGuid = admin, FilterBySettingKey = "WorkspaceTests.Layout" }).SettingsList;
                Assert.Equal("compact", settings.Single().Settingtext);
            }
        }
    }
}
