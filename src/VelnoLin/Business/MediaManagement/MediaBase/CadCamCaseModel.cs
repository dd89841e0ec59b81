/*
 * Adds CAD/CAM case state to the media base model: a normals-flipped flag, a uniform mesh scaling
 * factor and a 3D transformation matrix. These three values are saved as one CadCamCaseMetadata
 * record in a namespace fetched once in the constructor. StoreDerivedMetadata writes the record
 * and DoRefreshMetadata reads it back, overwriting the in-memory values. LoadSurfaces attaches
 * surface children, records the scaling factor and clears WasCreatedOnSite. SetTransform is gated
 * by CanTransform, which accepts every matrix.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
namespace VelnoLin.Business.MediaManagement.MediaBase
{
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Tools.Extensions.Mixins;
    using System;

    public class CadCamCaseModel : MediaBaseModel, ICadCamCaseModel, IDisposable, ITransformationCapability
    {
        /// <summary>
        /// Both metadata load and store use this one namespace, so they read and write the same
        /// record.
        /// </summary>
        private readonly INamespace _namespace;
        private bool meshNormalsFlipped;
        private double uniformMeshScalingFactor;
        private Matrix3D transformation;

        public CadCamCaseModel(IFenterixContainer container,
            ILocker locker,
            ILoggerService loggerService,
            ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository, IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
            _namespace = namespaceRepository.GetNamespaceFor("FENTERIX.Internal.MediaBaseModel");
            MeshNormalsFlipped = false;
            // The scaling factor starts at 1 and the matrix starts as the default matrix;
            // LoadSurfaces or a metadata refresh replace them.
            UniformMeshScalingFactor = 1;
            Transformation = new Matrix3D();
            AcquisitionInfoSource = null;
        }

        public bool MeshNormalsFlipped
        {
            get { return meshNormalsFlipped; }
            set
            {
                meshNormalsFlipped = value;
            }
        }

        public double UniformMeshScalingFactor
        {
            get { return uniformMeshScalingFactor; }
            set
            {
                uniformMeshScalingFactor = value;
            }
        }
        /// <summary>
        /// Marks the model as not created on site; LoadSurfaces calls this after attaching its
        /// surfaces.
        /// </summary>
        public void SetReadyForImport()
        {
            WasCreatedOnSite = false;
        }

        public Matrix3D Transformation
        {
            get { return transformation; }
            // Private, so only SetTransform and DoRefreshMetadata change the matrix.
            private set
            {
                transformation = value;
            }
        }

        public override bool IsAllowedToSetCustomDap => false;

        protected override bool CodecRequired => false;

        /// <summary>
        /// Returns without a change when CanTransform rejects the matrix. CanTransform returns true
        /// for every input, so the assignment always runs.
        /// </summary>
        public void SetTransform(Matrix3D transformation)
        {
            if (CanTransform(transformation) is false)
            {
                return;
            }

            Transformation = transformation;
        }

        /// <summary>
        /// The scaling factor is stored before the surfaces are added. Each surface is added
        /// through the INewMediaBaseModel view of this model. An empty list still sets the factor
        /// and clears WasCreatedOnSite; a null list throws at the foreach.
        /// </summary>
        public void LoadSurfaces(List<ISurfaceModel> surfaces, double uniformMeshScalingFactor)
        {
            UniformMeshScalingFactor = uniformMeshScalingFactor;
            foreach (var surface in surfaces)
            {
                ((INewMediaBaseModel)this).AddChild(surface);
            }
            SetReadyForImport();
        }

        public bool CanTransform(Matrix3D transformation)
        {
            return true;
        }

        /// <summary>
        /// The acquisitionInfoSource argument is not used. All three values come from the stored
        /// record, replacing whatever was set in memory.
        /// </summary>
        protected override void DoRefreshMetadata(IAcquisitionInfoSource acquisitionInfoSource)
        {
            var meta = _namespace.LoadMetadataFor<IMediaBaseModel, CadCamCaseMetadata>(this);
            MeshNormalsFlipped = meta.MeshNormalsFlipped;
            Transformation = meta.Transformation;
            UniformMeshScalingFactor = meta.UniformMeshScalingFactor;
        }
        protected override void StoreDerivedMetadata()
        {
            // The argument order (flag, matrix, factor) must match the CadCamCaseMetadata
            // constructor so the values land in the fields that DoRefreshMetadata later reads.
            CadCamCaseMetadata cadCamMetadata = new CadCamCaseMetadata(
                   MeshNormalsFlipped,
                   Transformation,
                   UniformMeshScalingFactor);

            _namespace.StoreMetadataFor<IMediaBaseModel, CadCamCaseMetadata>(this, cadCamMetadata);
        }
    }
}
