using cyravik.AdminContract.Operations.InstalledProducts;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class InstallationTests
    {
        private readonly AdminHost _host;

        public InstallationTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void WizardStepsAreReturned()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                var steps = client.Send<GetInstallProcessingStepsResponse>(new GetInstallProcessingSteps { SessionGuid = session }).Steps;
                Assert.Equal(15, steps.Count);
                Assert.Equal("[ll::installationSteps.Preparation.All.Title]", steps[0].Title);
            }
        }
    }
}
