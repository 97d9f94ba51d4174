using Melbeno.Utils;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    public class ConvertTests
    {
        [Fact]
        public void ToInt32WithDefault_ReadsRecorderPortAndFallsBackOnBadText()
        {
            Assert.Equal(4111, NoneExceptionConvert.ToInt32WithDefault("4111"));
            Assert.Equal(12, NoneExceptionConvert.ToInt32WithDefault("12.9"));
            Assert.Equal(7, NoneExceptionConvert.ToInt32WithDefault("port", 7));
            Assert.Equal(7, NoneExceptionConvert.ToInt32WithDefault(null, 7));
        }
    }
}
