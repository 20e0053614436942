/*
 * Checks that ResponseData takes the trimmed fourth field and falls back to an empty string when a
 * reply has only three.
 */
using Xunit;

namespace FWUpdater.Tests
{
    public class ResponseDataTests
    {
        [Fact]
        public void GetCanBgVerReplyGivesTheVersionAfterTheCommandNumber()
        {
            Assert.Equal("1.05", new ResponseData("00,OK,039, 1.05\r\n").Data);
            Assert.Equal("", new ResponseData("00,OK,039").Data);
        }
    }
}
