using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Tasks;
using Xunit;

namespace Fenterix.Tests
{
    public class QuatatoTasksTests
    {
        [Fact]
        public void TasksOnTheBelowNormalSchedulerRunAtOnceOnBackgroundThreadsOfThatPriority()
        {
            // Two tasks that wait for each other only finish if the scheduler runs them side by side.
            using (var bothStarted = new CountdownEvent(2))
            {
                Task<ThreadPriority> Start() => Task.Factory.StartNew(() =>
                {
                    bothStarted.Signal();
                    bothStarted.Wait();
                    Assert.True(Thread.CurrentThread.IsBackground);
                    return Thread.CurrentThread.Priority;
                }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, CustomTaskSchedulers.BelowNormalPriorityScheduler);

                var first = Start();
                var second = Start();

                Assert.True(Task.WaitAll(new Task[] { first, second }, 10000));
                Assert.Equal(ThreadPriority.BelowNormal, first.Result);
                Assert.Equal(ThreadPriority.BelowNormal, second.Result);
            }
        }
    }
}
