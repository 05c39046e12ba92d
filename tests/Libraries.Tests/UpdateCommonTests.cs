/*
 * Exercises the shared update-state channel between the service and the viewer. A state sent by
 * one IPCHandler is read by another opened for a different unit and comes back stamped with its
 * committing unit and a timestamp. A read gives up and returns null while another thread holds the
 * handler's named mutex.
 */
using System.Threading;
using System.Threading.Tasks;
using cyravik.UpdateCommon;
using Xunit;

public class UpdateCommonTests
{
    [Fact]
    public void UpdateStateWrittenByTheServiceIsReadByTheViewer()
    {
        using (var service = new IPCHandler(UpdateUnit.Service))
        {
            service.Connect();
            service.Send(new IPCUpdateState { State = UpdateState.UpdateAvailable, Progress = 40, Message = "2.1" });

            var viewer = new IPCHandler(UpdateUnit.Viewer);
            viewer.Connect();
            IPCUpdateState read = viewer.Read();

            Assert.Equal(UpdateState.UpdateAvailable, read.State);
            Assert.Equal(UpdateUnit.Service, read.CommittedBy);
            Assert.Equal(40, read.Progress);
            Assert.Equal("2.1", read.Message);
            Assert.NotEqual(0, read.Timestamp);
        }
    }

    [Fact]
    public void ReadGivesUpWhileAnotherProcessHoldsTheMutex()
    {
        using (var service = new IPCHandler(UpdateUnit.Service))
        {
            service.Connect();
            var held = new ManualResetEventSlim(); var release = new ManualResetEventSlim();
            // Opens the handler's mutex by name, takes it and keeps it until the test sets
            // release.
            var holder = new Thread(() => { using (var m = Mutex.OpenExisting(IPCHandler._MMF_MUTEX)) { m.WaitOne(); held.Set(); release.Wait(); m.ReleaseMutex(); } });
            holder.Start();
            held.Wait();
            var read = Task.Run(() => service.Read());
            // The 60 s limit makes a read that waits forever fail the test instead of hanging it.
            bool returned = read.Wait(60000);
            // Release comes only after the read has finished or timed out, so any return happened
            // while the mutex was held.
            release.Set();
            holder.Join();
            Assert.True(returned);
            Assert.Null(read.Result);
        }
    }
}
