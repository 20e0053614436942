using System.Runtime.InteropServices;
using Xunit;

namespace FWUpdater.Tests
{
    /// <summary>
    /// BoardControl over FakeBoard/fake_board.c, which stands in for the spooler and the board's
    /// USB port DLL; each of the two copies counts its own handles.
    /// </summary>
    public class BoardControlTests
    {
        [DllImport("winspool.drv", EntryPoint = "fake_attach")]
        static extern void SpoolerAttach(int value);

        [DllImport("LMPrinterPort.dll", EntryPoint = "fake_attach")]
        static extern void PortAttach(int value);

        [DllImport("winspool.drv", EntryPoint = "fake_fail_writes")]
        static extern void SpoolerFailWrites(int value);

        [DllImport("winspool.drv", EntryPoint = "fake_open_handles")]
        static extern int SpoolerOpenHandles();

        [DllImport("LMPrinterPort.dll", EntryPoint = "fake_open_handles")]
        static extern int PortOpenHandles();

        static void Attach(int value)
        {
            SpoolerAttach(value);
            PortAttach(value);
            SpoolerFailWrites(0);
        }

        /// <summary>
        /// No board attached: the wizard then reports that the version could not be read.
        /// </summary>
        [Fact]
        public void WithNoBoardTheBoardIsOfflineAndRepliesNothing()
        {
            Attach(0);
            BoardControl control = new BoardControl("CTRL-BOARD");
            Interface.ICommunicator board = control;

            Assert.Equal(Interface.ConnectState.Disconnect, control.GetConnectStatus());
            Assert.Equal(Rcode.OfflineErr, control.BoardPrnCommandSend("@PJL INFO BRFIRMWARE"));

            // The version queries send, then poll Receive; an empty reply each time is what ends
            // them in "failed to get version".
            board.Send("@PJL EXECUTE GETCANBGVER");
            Assert.Equal("", board.Receive());

            board.Disconnect();
            Assert.Equal(Interface.ConnectState.Disconnect, control.GetConnectStatus());
        }

        [Fact]
        public void ACommandWhoseWriteFailsReturnsTheFailure()
        {
            Attach(1);
            BoardControl control = new BoardControl("CTRL-BOARD");
            Assert.Equal(Interface.ConnectState.Connect, control.GetConnectStatus());
            Assert.Equal(Rcode.Success, control.BoardPrnCommandSend("@PJL INFO BRFIRMWARE"));

            SpoolerFailWrites(1);
            Assert.Equal(Rcode.WritePrinterErr, control.BoardPrnCommandSend("@PJL INFO BRFIRMWARE"));

            control.Disconnect();
        }

        [Fact]
        public void DisconnectAfterAReconnectClosesTheNewHandles()
        {
            Attach(1);
            int spooler = SpoolerOpenHandles(), port = PortOpenHandles();
            BoardControl control = new BoardControl("CTRL-BOARD");
            control.Disconnect();
            Assert.Equal(spooler, SpoolerOpenHandles());

            control.Connect();
            Assert.Equal(Interface.ConnectState.Connect, control.GetConnectStatus());
            Assert.Equal(port + 1, PortOpenHandles());
            control.Disconnect();
            Assert.Equal(spooler, SpoolerOpenHandles());
            Assert.Equal(port, PortOpenHandles());
        }
    }
}
