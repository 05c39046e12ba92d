using System;
using System.Threading;
using cyravik.Admin.Events;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class ServerPushTests
    {
        private readonly AdminHost _host;

        public ServerPushTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void ProgressMessageReachesSubscribedClient()
        {
            var received = new ManualResetEventSlim();
            ServerEventMessage message = null;
            // Connect and message are awaited separately, so the message is only sent once the
            // client is subscribed.
            var connected = new ManualResetEventSlim();
            using (var events = new ServerEventsClient(_host.BaseUrl, "admin"))
            {
                // The event stream is open to logged-in users only; the login's session cookies serve the stream.
                events.ServiceClient.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = AdminHost.Password });
                // Handlers are set before Start, so neither the connect nor an early message can
                // pass unseen.
                events.OnConnect = c => connected.Set();
                events.OnMessage = m =>
                {
                    // Messages under other selectors on the stream are ignored.
                    if (m.Selector == "cmd.sendInformation")
                    {
                        message = m;
                        received.Set();
                    }
                };
                events.Start();
                Assert.True(connected.Wait(TimeSpan.FromSeconds(10)));

                // Sent only after the connect, so the client is subscribed when it goes out.
                ServerEventsManager.Instance.SendInformation(new AdminInformationEventArgs { Message = "backup running", Progress = 42 });

                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                // The payload arrives as JSON and is read back into the event arguments so both
                // fields can be compared.
                var information = message.Json.FromJson<AdminInformationEventArgs>();
                Assert.Equal(42, information.Progress);
                Assert.Equal("backup running", information.Message);
            }
        }
    }
}
