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

            // The viewer connects and reads while the service handler is still open inside the
            // using block.
            var viewer = new IPCHandler(UpdateUnit.Viewer);
            viewer.Connect();
            IPCUpdateState read = viewer.Read();

            Assert.Equal(UpdateState.UpdateAvailable, read.State);
            // The test never sets CommittedBy or Timestamp; the handler fills them.
            Assert.Equal(UpdateUnit.Service, read.CommittedBy);
            Assert.Equal(40, read.Progress);
            Assert.Equal("2.1", read.Message);
            Assert.NotEqual(0, read.Timestamp);
        }
    }
}
