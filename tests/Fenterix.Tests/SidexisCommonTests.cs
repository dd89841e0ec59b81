using System.Diagnostics;
using System.Threading;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Xunit;

namespace Fenterix.Tests
{
    public class SidexisCommonTests
    {
        [Fact]
        public void TimeoutRunnerCoalescesABurstButKeepsToItsMaximumDelay()
        {
            var calls = 0;
            var fired = new SemaphoreSlim(0);
            var factory = new TimeoutRunnerFactory();
            var runner = factory.Create(() => { Interlocked.Increment(ref calls); fired.Release(); }, 1500, -1);

            runner.Run(false);
            runner.Run(false);
            runner.Run(false);
            Assert.True(fired.Wait(5000));
            Thread.Sleep(1600);
            Assert.Equal(1, calls);

            var clock = Stopwatch.StartNew();
            runner.Run(true);
            Assert.True(fired.Wait(5000));
            Assert.True(clock.ElapsedMilliseconds < 1000);

            var cappedCalls = 0;
            var capped = factory.Create(() => Interlocked.Increment(ref cappedCalls), 400, 600);
            clock.Restart();
            while (clock.ElapsedMilliseconds < 2000)
            {
                runner.Run(false);
                capped.Run(false);
                Thread.Sleep(50);
            }
            Assert.Equal(2, calls);
            Assert.True(cappedCalls >= 2);
        }
    }
}
