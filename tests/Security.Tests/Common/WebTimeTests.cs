/*
 * Checks that getWebTime returns null when no network time server answers.
 */
using Xunit;
using Zalriza.Common;

namespace Security.Tests.Common
{
    public class WebTimeTests
    {
        [Fact]
        public void NetworkTime_NoNtpServerReachableGivesNull()
        {
            Assert.Null(WebTimeOper.getWebTime());
        }
    }
}
