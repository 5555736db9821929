using Xunit;

namespace RevitElment.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Runs()
        {
            Assert.True(true);
        }
    }
}
