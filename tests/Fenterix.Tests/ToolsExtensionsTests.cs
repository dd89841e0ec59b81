using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DicomFileWrapper;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using Xunit;

namespace Fenterix.Tests
{
    public class ToolsExtensionsTests
    {
        [Fact]
        public void XgImageXmlOfADicomFileIsReadWithItsLineBreaks()
        {
            byte[] file;
            using (var writer = new DicomFileWriter())
            {
                new DicomEvvovikGroupWrite(writer).PrivImageXmlDump = "<IMAGE id=\"70\"><COMMENT>first||r|n||second||n||third</COMMENT></IMAGE>";
                new DicomPatientGroupWrite(writer) { PatientsSex = Sex.Female };
                file = (byte[])writer.SaveAsBuffer();
            }

            using (var reader = new DicomReader(new MemoryStream(file)))
            {
                var image = reader.ImageXml();
                Assert.Equal("70", (string)image.Attribute("id"));
                Assert.Equal("first\nsecond\nthird", (string)image.Element("COMMENT"));
                Assert.Equal(DicomPatientGroup.Sex.Female, reader.DicomPatient.PatientsSex);
            }
        }

        [Fact]
        public void MissingOrBrokenXgXmlGivesAnEmptyImageElement()
        {
            foreach (var dump in new[] { null, "<IMAGE id=\"70\">" })
            {
                byte[] file;
                using (var writer = new DicomFileWriter())
                {
                    new DicomEvvovikGroupWrite(writer).PrivImageXmlDump = dump;
                    writer.SetTag(0x0020, 0x000E, "1.2.3.4");
                    file = (byte[])writer.SaveAsBuffer();
                }

                using (var reader = new DicomReader(new MemoryStream(file)))
                {
                    var image = reader.ImageXml();
                    Assert.Equal("IMAGE", image.Name.LocalName);
                    Assert.False(image.HasAttributes);
                }
            }
        }

        private class Subscriber
        {
            public int Calls;

            public void OnEvent(object sender, EventArgs e) => Calls++;
        }

        private class Source
        {
            public event EventHandler Changed;

            public void Raise() => Changed?.Invoke(this, EventArgs.Empty);
        }

        [Fact]
        public void WeakEventHandlerCallsItsTargetWhileItLivesAndReleasesIt()
        {
            var source = new Source();
            var subscriber = new Subscriber();
            source.Changed += new WeakEventHandler(subscriber.OnEvent);
            source.Raise();
            Assert.Equal(1, subscriber.Calls);

            var released = Subscribe(source);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            Assert.False(released.IsAlive);
            source.Raise();
            Assert.Equal(2, subscriber.Calls);
        }

        private static WeakReference Subscribe(Source source)
        {
            var subscriber = new Subscriber();
            source.Changed += new WeakEventHandler(subscriber.OnEvent);
            return new WeakReference(subscriber);
        }

        private static int _staticHandlerCalls;

        private static void OnStaticEvent(object sender, EventArgs e) => _staticHandlerCalls++;

        private sealed class EqualSubscriber : Subscriber
        {
            public override bool Equals(object obj) => obj is EqualSubscriber;

            public override int GetHashCode() => 1;
        }

        [Fact]
        public void WeakEventCallsEachHandlerUntilItIsRemoved()
        {
            var weakEvent = new WeakEvent();
            EventHandler handler = OnStaticEvent;
            // Two subscribers that are equal, with one hash code, are two handlers all the same.
            var first = new EqualSubscriber();
            var second = new EqualSubscriber();

            weakEvent.AddHandler(handler);
            weakEvent.AddHandler((EventHandler)first.OnEvent);
            weakEvent.AddHandler((EventHandler)second.OnEvent);
            weakEvent.RaiseEvent(this, EventArgs.Empty);
            weakEvent.RaiseEvent(this, EventArgs.Empty);
            weakEvent.RemoveHandler(handler);
            weakEvent.RemoveHandler((EventHandler)first.OnEvent);
            weakEvent.RaiseEvent(this, EventArgs.Empty);

            Assert.Equal((2, 2, 3), (_staticHandlerCalls, first.Calls, second.Calls));
        }

        [Fact]
        public void SynchronizerMirrorsAddsRemovalsAndMovesKeepingTheViewModelsOfModelsThatStay()
        {
            var made = new List<string>();
            var failed = new List<string>();
            var synchronizer = new ObservableCollectionSynchronizer<string, string>(
                model =>
                {
                    if (model == "bad")
                        throw new InvalidOperationException();
                    made.Add(model);
                    return model.ToUpperInvariant();
                },
                (model, exception) => failed.Add(model));

            synchronizer.Synchronize(new[] { "a", "b", "c" });
            var b = synchronizer.ObservableCollection[1];
            synchronizer.Synchronize(new[] { "c", "b", "bad", "d" });

            Assert.Equal(new[] { "C", "B", "D" }, synchronizer.ObservableCollection);
            Assert.Same(b, synchronizer.ObservableCollection[1]);
            Assert.Equal(new[] { "a", "b", "c", "d" }, made);
            Assert.Equal(new[] { "bad" }, failed);

            synchronizer.Synchronize(null);
            Assert.Empty(synchronizer.ObservableCollection);
        }

        [Fact]
        public void ACommandWithoutACanExecutePredicateCanAlwaysExecute()
        {
            var executed = new List<int>();
            var command = new FenterixUICommand<int>(executed.Add, null);

            Assert.True(command.CanExecute(1));
            command.Execute(2);
            Assert.Equal(new[] { 2 }, executed);
            Assert.True(new FenterixUICommand(() => { }, null).CanExecute(null));
        }

        /// <summary>The dispatcher of the test's thread: work that another thread invokes waits until the test runs it.</summary>
        internal sealed class TestThreadDispatcher : IUIDispatcherContext
        {
            private readonly Thread _thread = Thread.CurrentThread;
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public bool IsDispatchRequired => Thread.CurrentThread != _thread;
            public bool IsUIThread(Thread possibleUiThread) => possibleUiThread == _thread;
            public void BeginInvoke(Action action) => _queue.Add(action);
            public void ForceApplicationEvents() { }

            public void Invoke(Action action)
            {
                if (!IsDispatchRequired)
                {
                    action();
                    return;
                }

                var done = new ManualResetEventSlim();
                _queue.Add(() =>
                {
                    try { action(); }
                    finally { done.Set(); }
                });
                done.Wait();
            }

            public void RunUntil(Task work)
            {
                while (!work.IsCompleted)
                {
                    if (_queue.TryTake(out var action, 10))
                        action();
                }

                work.Wait();
            }
        }

        private class Host : IMixinHost
        {
            public MixinContainer MixinContainer { get; set; }
        }

        [Fact]
        public void MixinsKeepOneValuePerTypeInTheHostOrInTheSharedContainers()
        {
            var host = new Host { MixinContainer = new MixinContainer() };
            host.Mixin().Set("text");
            Assert.True(host.Mixin().Has<string>());
            Assert.Equal("text", host.Mixin().Get<string>());
            Assert.Equal("text", host.Mixin().Get(() => "other"));
            host.Mixin().Remove<string>();
            Assert.Null(host.Mixin().Get<string>());
            Assert.Throws<FenterixAssertionFailedException>(() => new Host().Mixin().Set(1));

            var target = new object();
            target.UnsafeMixin().Set(42);
            Assert.Equal(42, target.UnsafeMixin().Get<int>());
            Assert.False(new object().UnsafeMixin().Has<int>());
        }
    }
}
