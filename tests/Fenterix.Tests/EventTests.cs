using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class EventBackboneTests
    {
        public class TextPublishedEvent : FenterixEvent<string>
        {
        }

        [Fact]
        public void APublishedEventReachesItsSubscriber()
        {
            var received = new List<string>();
            Action<string> subscriber = received.Add;
            var textPublished = new FenterixEventAggregator().GetEvent<TextPublishedEvent>();
            textPublished.Subscribe(subscriber, FenterixThreadOption.PublisherThread);

            FenterixEventAggregator.StaticGetEvent<TextPublishedEvent>().Publish("first");
            textPublished.Unsubscribe(subscriber);
            textPublished.Publish("second");

            Assert.Equal(new[] { "first" }, received);
            GC.KeepAlive(subscriber);
        }

        [Fact]
        public void AFilteredSubscriberGetsOnlyThePayloadsItsFilterPasses()
        {
            var received = new List<string>();
            Action<string> subscriber = received.Add;
            var textPublished = new FenterixEventAggregator().GetEvent<TextPublishedEvent>();
            var token = textPublished.Subscribe(subscriber, FenterixThreadOption.PublisherThread, true, text => text.StartsWith("a"));

            textPublished.Publish("apple");
            textPublished.Publish("pear");
            textPublished.Unsubscribe(token);

            Assert.Equal(new[] { "apple" }, received);
        }
    }
}
