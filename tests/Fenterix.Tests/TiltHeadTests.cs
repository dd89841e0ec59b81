using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The volume adjustment's tilt head view model (Evvovik.Presentation.VolumeAdjustment) over a model that stands for a volume's: the model and the
    /// services are transparent proxies. Mono cannot make the frames and projections (their contracts hold WPF types),
    /// so the model has none; ExaminationViewsTests reads which frames the view model builds and the view shows.
    /// </summary>
    public class TiltHeadTests
    {
        /// <summary>
        /// The view's angle in degrees is the tilt correction's rotation around the y axis (the frontal view's depth
        /// axis); setting it turns the correction, which keeps its other rotations and its translation.
        /// </summary>
        [Fact]
        public void TheAngleTurnsTheModelsTiltCorrection()
        {
            var tilt = new Pose3D(0.1, 0.2, 0.3, 1, 2, 3);
            var model = StandIn<ITiltHeadModel>(call =>
            {
                if (call.MethodName == "set_TiltCorrection")
                    tilt = (Pose3D)call.Args[0];
                return call.MethodName == "get_TiltCorrection" ? tilt : null;
            });
            var viewModel = new TiltHeadViewModel(model, StandIn<IMediaFrameViewModelFactory>(call => null),
                StandIn<INotifyPropertyChangedTalkThroughListener>(call => null));

            Assert.Equal(0.2 * 180 / Math.PI, viewModel.Angle, 9);
            viewModel.Angle = 30;
            Assert.Equal(new Pose3D(0.1, Math.PI / 6, 0.3, 1, 2, 3), tilt);
            Assert.Equal(30, viewModel.Angle, 9);
        }

        /// <summary>An object of the contract T whose every call answers what the function gives for it.</summary>
        internal static T StandIn<T>(Func<IMethodCallMessage, object> answer) => (T)new Answering(typeof(T), answer).GetTransparentProxy();

        private sealed class Answering : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _answer;

            public Answering(Type contract, Func<IMethodCallMessage, object> answer) : base(contract) => _answer = answer;

            public override IMessage Invoke(IMessage message) =>
                new ReturnMessage(_answer((IMethodCallMessage)message), null, 0, null, (IMethodCallMessage)message);
        }
    }
}
