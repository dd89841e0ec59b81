using System.Collections.Generic;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void ASequenceReportsItsStepsInPercentOfItsRangeAndEndsOnce()
        {
            var aggregator = new FenterixEventAggregator();
            var seen = new List<string>();
            aggregator.GetEvent<ProgressStartEvent>().Subscribe(t => seen.Add("start " + t.ProgressValue), FenterixThreadOption.PublisherThread, true);
            aggregator.GetEvent<ProgressEvent>().Subscribe(t => seen.Add(t.Description + " " + t.ProgressValue), FenterixThreadOption.PublisherThread, true);
            aggregator.GetEvent<ProgressEndEvent>().Subscribe(t => seen.Add("end " + t.ProgressValue), FenterixThreadOption.PublisherThread, true);

            var sequence = new ProgressSequence(aggregator, LoggerService.GetInstance());
            sequence.PublishStart("copy", 10, 10, 60);
            sequence.PublishProgress(35);
            sequence.PublishProgress(99);
            sequence.PublishEnd();

            Assert.Equal(new[] { "start 0", "copy 50", "copy 100", "end 100" }, seen);
            Assert.Throws<FenterixInvalidOperationException>(() => sequence.PublishEnd());
        }
    }
}
