using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using Evvovik.Business.MediaDisplay;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using ImpromptuInterface;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// More view-model rules of the Evvovik screens that run without WPF: the light desk's layout choice.
    /// </summary>
    public class EvvovikPresentationTests2
    {
        /// <summary>A workspace that records the calls it receives.</summary>
        private sealed class Calls : DynamicObject
        {
            public List<(string Name, object[] Arguments)> Received { get; } = new List<(string, object[])>();

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                Received.Add((binder.Name, args));
                result = null;
                return true;
            }
        }

        private sealed class ZoneTemplate : IZoneLayoutTemplate
        {
            public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize) { }
        }

        private sealed class StackTemplate : IStackLayoutTemplate
        {
            public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize) { }
        }

        [Fact]
        public void LightDesk_ArrangesSideBySideAndByToothStateInZones_OverlappedInAStack_ThenLaysOut()
        {
            var zone = new ZoneTemplate();
            var stack = new StackTemplate();
            var adapter = new LightdeskLayoutableFrameAdapter(() => zone, () => stack);
            var calls = new Calls();
            var lightDesk = calls.ActLike<ILightDeskWorkspaceModel>();

            Assert.True(adapter.IsLayoutableFrameHost(lightDesk));
            Assert.False(adapter.IsLayoutableFrameHost(new Calls().ActLike<IMediaWorkspaceBase>()));

            adapter.TryArrangeFramesSideBySide(lightDesk);
            adapter.TryArrangeFramesByToothState(lightDesk);
            adapter.TryArrangeFramesOverlapped(lightDesk);

            Assert.Equal(new[] { "SetLayout", "RequestLayout", "SetLayout", "RequestLayout", "SetLayout", "RequestLayout" },
                calls.Received.ConvertAll(c => c.Name));
            Assert.Same(zone, calls.Received[0].Arguments[0]);
            Assert.Same(zone, calls.Received[2].Arguments[0]);
            Assert.Same(stack, calls.Received[4].Arguments[0]);
        }
    }
}
