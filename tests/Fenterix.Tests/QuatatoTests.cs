using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Tasks;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization;
using Xunit;

namespace Fenterix.Tests
{
    public class QuatatoTests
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

                Assert.True(Task.WaitAll(new Task[] { first, second }, 60000));
                Assert.Equal(ThreadPriority.BelowNormal, first.Result);
                Assert.Equal(ThreadPriority.BelowNormal, second.Result);
            }
        }

        [Fact]
        public void BoneRenderingColoursOnlyGrayValuesFromTheBoneValueUpAndInvalidatesTheTransferFunction()
        {
            var settings = new VolumeRenderingVisSettings(new VolumeDataProperties { MaxGrayValue = 4096, BoneGrayValue = 1024 });

            settings.SetBoneRendering();

            var lut = settings.LutProviderColor.Lut;
            Assert.Equal(256, lut.Length);
            Assert.Equal(0u, lut[32] >> 24);   // soft tissue (gray 512): transparent
            Assert.True(lut[128] >> 24 > 0);   // bone (gray 2048): visible
            Assert.True(lut[255] >> 24 > 250); // brightest bone: nearly opaque
            Assert.Null(settings.LutProviderGradients);
            Assert.True(settings.IsTransferFunctionInvalidated);
        }
    }
}
