using XgNetDeployProvider;
using Xunit;

namespace Fenterix.Tests
{
    public class XgNetDeployTests
    {
        [Fact]
        public void ImmediateUpdateNamesTheSwitchesInOrderAndThenTheTarget()
        {
            Assert.Equal("-s -now -auto -app Sidexis", XgNetDeployParameterProvider.GetSilentImmediateAutoUpdateParamForTarget("Sidexis"));
            Assert.Equal("-s", XgNetDeployParameterProvider.GetSilentUpdateCheckParam());
        }
    }
}
