/*
 * Bundles the seven dependencies of SidexisMediaWorkspaceBase into a single constructor argument,
 * so a derived workspace takes one object and passes it up to the base. The constructor only
 * stores each value, and the internal getters hand them to the workspace base, which reads them
 * once in its own constructor.
 */
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    public class SidexisMediaWorkspaceBaseDIArgs
    {
        private readonly MediaWorkspaceBaseDIArgs _baseDiArgs;
        private readonly MFTypeConfiguration _mfTypeConfiguration;
        private readonly ISidexisMediaFrameFactory _frameFactory;
        private readonly MediaWorkspaceMediaCheck _mediaCheck;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IRenderService _renderService;

        /// <summary>
        /// The arguments are not checked; each one is stored as given and returned unchanged by its
        /// matching getter.
        /// </summary>
        public SidexisMediaWorkspaceBaseDIArgs(
            MediaWorkspaceBaseDIArgs baseDiArgs, MFTypeConfiguration mfTypeConfiguration,
            ISidexisMediaFrameFactory frameFactory, MediaWorkspaceMediaCheck mediaCheck,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver, IRenderService renderService)
        {
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _renderService = renderService;
            _baseDiArgs = baseDiArgs;
            _mfTypeConfiguration = mfTypeConfiguration;
            _frameFactory = frameFactory;
            _mediaCheck = mediaCheck;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
        }

        /// <summary>
        /// The getters are internal, so only code in this assembly can read the dependencies; the
        /// workspace base passes BaseDiArgs on to the MediaWorkspaceBase constructor.
        /// </summary>
        internal IRenderService RenderService => _renderService;
        internal MediaWorkspaceBaseDIArgs BaseDiArgs => _baseDiArgs;
        
        internal MFTypeConfiguration MFTypeConfiguration => _mfTypeConfiguration;

        internal ISidexisMediaFrameFactory MediaFrameFactory => _frameFactory;

        internal MediaWorkspaceMediaCheck MediaCheck => _mediaCheck;

        internal ShowCurrentWorkspaceWorkflow ShowCurrentWorkspaceWorkflow => _showCurrentWorkspaceWorkflow;

        internal IMediaDescriptorNameResolver MediaDescriptorNameResolver => _mediaDescriptorNameResolver;
    }
}
