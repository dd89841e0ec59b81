/*
 * Sets up two-finger touch manipulation on a slice-projection frame by handing the base class a
 * fixed set of allowed manipulations, together with the priority and the frame.
 */
using System.Windows;
using System.Windows.Input.Manipulations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Presentation.Common.InputEvents;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Handles two-finger based touch interaction with MPRVs.
    /// </summary>
    public class InteractorTouch2D : InteractorTouchManipulation<IMediaFrameVolSliceProjection>
    {
        static readonly ILogger _staticLogger = LoggerService.GetInstance().GetLogger(typeof(InteractorTouch2D));

        /// <summary>
        /// Only vertical translation and scaling are enabled, so horizontal panning and rotation
        /// are not reported by the manipulation processor.
        /// </summary>
        public InteractorTouch2D(PriorityInfo priority, IMediaFrameVolSliceProjection frame) 
            : base(Manipulations2D.TranslateY | Manipulations2D.Scale, priority, frame)
        {

        }
    }
}
