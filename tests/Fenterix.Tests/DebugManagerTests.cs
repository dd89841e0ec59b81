using System.Linq;
using VelnoLin.Tools.Extensions.Debugging;
using Xunit;

namespace Fenterix.Tests
{
    public class DebugManagerTests
    {
        private sealed class TiltHeadModel
        {
        }

        [Fact]
        public void AModelThatRegistersForDebugIsListedWithItsHint()
        {
            var manager = new DebugManager();
            var changes = 0;
            manager.InstancesChanged += () => changes++;
            var model = new TiltHeadModel();

            model.RegisterForDebug("tilt head", true);

            var registered = manager.Instances.Single();
            Assert.Same(model, registered.Instance.Target);
            Assert.Equal("tilt head", registered.UserHint);
            Assert.True(registered.MustBeDestroyedWhenPatientIsRegistered);
            Assert.Equal(1, changes);
        }
    }
}
