using cyravik.SetupUI;
using Xunit;

namespace SetupUI.Tests
{
    public class ServerSetupTests
    {
        [Fact]
        public void InstallOptions_CancelKeepsRoot_ApplyWritesEditsBack()
        {
            // The options view model edits its own copy of the root's values; only Apply writes
            // them back to the root.
            var root = new RootViewModel { InstallDirectory = "/opt/cyravik", InitialHttpsPort = 443 };
            var options = new InstallConfigurationViewModel(root);
            int closeRequests = 0;
            options.RequestClose += (s, e) => closeRequests++;

            options.InstallDirectory = "/srv/cyravik";
            options.HttpsPort = 8443;
            options.CancelCommand.Execute(null);
            Assert.Equal("/opt/cyravik", root.InstallDirectory);
            Assert.Equal(443, root.InitialHttpsPort);

            options.ApplyCommand.Execute(null);
            Assert.Equal("/srv/cyravik", root.InstallDirectory);
            Assert.Equal(8443, root.InitialHttpsPort);
            // Cancel and Apply each request a close, hence two.
            Assert.Equal(2, closeRequests);
        }
    }
}
