using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using cyravik.Admin.BackgroundTasks;
using cyravik.AdminContract.Dto;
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
        public void WizardStepsAndParametersAreReturned()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                var steps = client.Send<GetInstallProcessingStepsResponse>(new GetInstallProcessingSteps { SessionGuid = session }).Steps;
                // The first title is returned as the localisation key itself, not as resolved
                // text.
                Assert.Equal(15, steps.Count);
                Assert.Equal("[ll::installationSteps.Preparation.All.Title]", steps[0].Title);

                var parameters = client.Send<GetInstallationParameterResponse>(new GetInstallationParameter { SessionGuid = session });
                Assert.NotNull(parameters.InstallationParameter);
                Assert.Contains("en", parameters.DatabaseLanguages);
            }
        }

        [Fact]
        public void ValidationStepRefusesUnknownServiceUser()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                // The service user does not exist, so the run aborts at the validation step.
                client.Send<StartInstallationResponse>(new StartInstallation { SessionGuid = session, Migrate = true, ServiceUser = "nosuchuser", ServicePassword = "secret" });

                // The steps run in the background; the run ends when the validation step aborts it.
                dtoInstallConfiguration run = null;
                var watch = Stopwatch.StartNew();
                // Waits up to 30 seconds until the state read back belongs to this run (its
                // service user) and has stopped; an earlier run's state could otherwise end the
                // wait.
                while ((run == null || run.ServiceUser != "nosuchuser" || run.Progressing) && watch.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Thread.Sleep(500);
                    run = client.Send<GetInstallationParameterResponse>(new GetInstallationParameter { SessionGuid = session }).InstallationParameter;
                }
                Assert.False(run.Progressing);
                // An aborted run shows as stopped but not finished.
                Assert.False(run.Finished);

                var steps = client.Send<GetInstallProcessingStepsResponse>(new GetInstallProcessingSteps { SessionGuid = session }).Steps;
                // Step 0 passes, step 1 fails, step 2 never starts: a failed step stops the ones
                // after it.
                Assert.True(steps[0].Successful);
                Assert.NotNull(steps[1].Finished);
                Assert.False(steps[1].Successful);
                Assert.Null(steps[2].Started);
            }
        }

        /// <summary>With the server and the document services beside the admin, the licence activation (step 3) passes and the run goes on.</summary>
        [Fact]
        public void WizardRunsPastActivationWithServerAndDocumentServices()
        {
            var exes = new[] { _host.PlaceProduct("cyravik.Server", "cyravik.Server.exe", "{\"RunningInAzure\":false}"),
                _host.PlaceProduct("cyravik.DocumentServices", "cyravik.DocumentServices.exe", "{\"RunningInAzure\":false}") };
            ProductCheckerBackgroundTask.SyncProducts();
            try
            {
                var session = _host.Login();
                using (var client = _host.Client())
                {
                    // Migrate is left unset here, so migration steps are skipped.
                    client.Send<StartInstallationResponse>(new StartInstallation { SessionGuid = session, ServiceUser = "wizard" });
                    // The steps run in the background; wait for the run to end.
                    Server.Tests.ServerHost.WaitFor(() =>
                    {
                        var run = client.Send<GetInstallationParameterResponse>(new GetInstallationParameter { SessionGuid = session }).InstallationParameter;
                        return run != null && run.ServiceUser == "wizard" && !run.Progressing;
                    });

                    var steps = client.Send<GetInstallProcessingStepsResponse>(new GetInstallProcessingSteps { SessionGuid = session }).Steps;
                    Assert.Null(steps[4].Started); // the backup is a migration step
                    // Step index 5 starting shows the run got past activation.
                    Assert.NotNull(steps[5].Started);
                }
            }
            finally
            {
                // Removing the executables and syncing again keeps these products out of other
                // tests sharing the admin host.
                foreach (var exe in exes)
                    File.Delete(exe);
                ProductCheckerBackgroundTask.SyncProducts();
            }
        }
    }
}
