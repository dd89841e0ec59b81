using System;
using System.Collections.Concurrent;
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
            var factory = new TimeoutRunnerFactory();

            // A burst of requests becomes one call.
            var calls = 0;
            var fired = new SemaphoreSlim(0);
            var runner = factory.Create(() => { Interlocked.Increment(ref calls); fired.Release(); }, 1000, -1);
            runner.Run(false);
            runner.Run(false);
            runner.Run(false);
            Assert.True(fired.Wait(30000));
            Assert.False(fired.Wait(3000));
            Assert.Equal(1, calls);

            // An immediate request does not wait for the timeout: it is served before a plain one made with it.
            var order = new ConcurrentQueue<string>();
            var both = new CountdownEvent(2);
            var plain = factory.Create(() => { order.Enqueue("plain"); both.Signal(); }, 3000, -1);
            var immediate = factory.Create(() => { order.Enqueue("immediate"); both.Signal(); }, 3000, -1);
            plain.Run(false);
            immediate.Run(true);
            Assert.True(both.Wait(30000));
            Assert.Equal(new[] { "immediate", "plain" }, order);

            // Requests that keep coming put a call off only up to the maximum delay.
            var uncappedCalls = 0;
            var cappedCalls = 0;
            var uncapped = factory.Create(() => Interlocked.Increment(ref uncappedCalls), 3000, -1);
            var capped = factory.Create(() => Interlocked.Increment(ref cappedCalls), 3000, 600);
            var clock = Stopwatch.StartNew();
            while (Volatile.Read(ref cappedCalls) < 2 && clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                uncapped.Run(false);
                capped.Run(false);
                Thread.Sleep(50);
            }
            Assert.True(cappedCalls >= 2);
            Assert.Equal(0, Volatile.Read(ref uncappedCalls));
        }
    }
}
