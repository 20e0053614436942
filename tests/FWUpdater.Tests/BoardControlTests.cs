using Xunit;

namespace FWUpdater.Tests
{
    public class BoardControlTests
    {
        /// <summary>
        /// Neither the spooler nor the board's USB port DLL exists here, which is how the wizard
        /// sees a board that is not attached.
        /// </summary>
        [Fact]
        public void WithNoBoardTheBoardIsOfflineAndRepliesNothing()
        {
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
    }
}
