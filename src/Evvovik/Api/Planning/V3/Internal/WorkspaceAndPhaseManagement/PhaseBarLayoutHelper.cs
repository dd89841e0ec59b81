using System;
using System.Windows;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Planning.V3.Runtime.Workspace;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Where the shell's phase bar stands, for a workspace of a plug-in that places its own elements beside it:
    /// read from the shell's layout info, and handed to a callback each time the shell moves it.
    /// </summary>
    internal class PhaseBarLayoutHelper : IPhaseBarLayoutHelper
    {
        private readonly ILayoutInfoProvider _layoutInfoProvider;

        public PhaseBarLayoutHelper(ILayoutInfoProvider layoutInfoProvider)
        {
            _layoutInfoProvider = layoutInfoProvider;
        }

        public void RegisterForPositionChanged(Action<Point> phasebarPositionCallback)
        {
            _layoutInfoProvider.PositionChanged += () => phasebarPositionCallback(_layoutInfoProvider.GetPhasebarPosition());
        }

        public Point GetPhasebarPosition()
        {
            return _layoutInfoProvider.GetPhasebarPosition();
        }
    }
}
