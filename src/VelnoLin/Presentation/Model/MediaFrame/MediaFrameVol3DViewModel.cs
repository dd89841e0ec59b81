/*
 * View model for a 3D volume media frame. It forwards the opacity, bone value shift, rotation and
 * clipping plane of the underlying IMediaFrameVol3DModel as pass-through properties, and it keeps
 * local copies of the mesh, the transfer function and the meshes case. When the model is replaced,
 * OnModelChanged copies those values. OnModelChangedAttachListener then subscribes to the model,
 * so later Mesh and TransferFunction changes rerun the local update methods while the other
 * properties are relayed as change notifications. The mesh is wrapped in an adapter made by an
 * injected factory.
 */
using System;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Model.MediaFrame.Base;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    public class MediaFrameVol3DViewModel : MediaFrameViewModelVolProjection, IMediaFrameVol3DViewModel, IAnnotationAdapterFactoryCreator
    {
        /// <summary>
        /// Builds new mesh adapters. InitMeshAdapter calls it only when no adapter exists yet, and
        /// GetMeshModelAdapter calls it on every call.
        /// </summary>
        private readonly Func<IMeshModelAdapter> _meshModelAdapterFactory;
        private IMeshModelAdapter _mesh;
        private ITransferFunctionModel _transferFunction;
        private IMeshesCaseAnnotationModel _meshesCaseAnnotationModel;

        public MediaFrameVol3DViewModel(MediaFrameViewModelBaseDIArgs diArgs)
            : base(diArgs)
        {
            _meshModelAdapterFactory = diArgs.MeshModelAdapterFactory;
        }

        public IMeshModelAdapter Mesh
        {
            get => _mesh;
            private set => CompareSetRaiseProperty(ref _mesh, value, () => Mesh);
        }

        /// <summary>
        /// Reads and writes go straight to the model. Notification for this property comes from the
        /// pass-through listener in OnModelChangedAttachListener, not from this setter.
        /// </summary>
        public double MeshOpacity
        {
            get => Model.MeshOpacity;
            set
            {
                Model.MeshOpacity = value;
            }
        }

        public double BoneValueShift
        {
            get => Model.BoneValueShift;
            set
            {
                Model.BoneValueShift = value;
            }
        }

        public IMeshesCaseAnnotationModel CadCamMeshesCase
        {
            get => _meshesCaseAnnotationModel;
            private set
            {
                // The reference comparison skips the notification when the same case object is
                // assigned again.
                if (_meshesCaseAnnotationModel == value) return;
                _meshesCaseAnnotationModel = value;
                RaisePropertyChanged(nameof(CadCamMeshesCase));
            }
        }

        /// <summary>
        /// Maps the model's U, V and Z onto the Vector3D's X, Y and Z and back, so U=10, V=0, Z=90
        /// reads as (10, 0, 90).
        /// </summary>
        public Vector3D Rotation
        {
            get => new (Model.Rotation.U, Model.Rotation.V, Model.Rotation.Z);
            set
            {
                Model.Rotation = new Rotation(value.X, value.Y, value.Z);
            }
        }

        public OrientedRectangle ClippingPlane
        {
            get => Model.ClippingPlane;
            set
            {
                Model.ClippingPlane = value;
            }
        }

        public ITransferFunctionModel TransferFunction
        {
            get => _transferFunction;
            set => CompareSetRaiseProperty(ref _transferFunction, value, () => TransferFunction);
        }

        public override System.Windows.Input.Cursor InteractionCursor
        {
            get
            {
                // During a clipping interaction the cursor is null instead of the base cursor.
                if (Interaction is Clipping3DInteraction)
                    return null;
                return base.InteractionCursor;
            }
        }
        /// <summary>
        /// The cast yields null when the base model is not an IMediaFrameVol3DModel, which the null
        /// checks in OnModelChanged and InitMeshAdapter guard against.
        /// </summary>
        public new IMediaFrameVol3DModel Model
        {
            get => base.Model as IMediaFrameVol3DModel;
            set => base.Model = value;
        }

        protected override void OnModelChanged(IMediaFrameModel oldMediaFrameModel)
        {
            base.OnModelChanged(oldMediaFrameModel);
            // The base handling runs first, and nothing further is set up when the model is
            // missing or of another type.
            if (Model == null) return;
            InitCadCamMeshesCase();
            InitMeshAdapter();
            var model = Model;
            TransferFunction = model.TransferFunction;
            // Assigning through the setter writes the model's own value back into the same model.
            BoneValueShift = Model.BoneValueShift;
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            // Mesh and TransferFunction get callbacks because their local copies must be rebuilt.
            // The other properties only need their change notifications relayed through this view
            // model.
            Model?.InvokeOnInstanceIfNotNull(m =>
            {
                listener.Attach(m, mfv3D => mfv3D.Mesh, InitMeshAdapter);
                listener.AttachPassThrough(m, mfv3D => mfv3D.MeshOpacity, this);
                listener.AttachPassThrough(m, mfv3D => mfv3D.Rotation, this);
                listener.AttachPassThrough(m, mfv3D => mfv3D.ClippingPlane, this);
                listener.Attach(m, mfv3D => mfv3D.TransferFunction, UpdateTransferfunction);
                listener.AttachPassThrough(m, mfv3D => mfv3D.BoneValueShift, this);
            });
        }

        private void UpdateTransferfunction()
        {
            TransferFunction = Model.TransferFunction;
        }

        private void InitCadCamMeshesCase()
        {
            CadCamMeshesCase = Model.CadCamMeshesCase;
        }

        private void InitMeshAdapter()
        {
            var mesh = Model?.GetValueOrDefault(mfv3D => mfv3D.Mesh);

            if (mesh == null)
            {
                Mesh = null;
                return;
            }

            // An existing adapter is reinitialized with the new mesh rather than replaced. The
            // factory is therefore called only when Mesh is currently null.
            var newAdapter = Mesh ?? _meshModelAdapterFactory();

            try
            {
                newAdapter.Initialize(mesh);
                Mesh = newAdapter;
            }
            catch (Exception ex)
            {
                // Clearing Mesh keeps a half-initialized adapter from staying exposed. The error
                // is then passed on with a read exception naming the mesh's category and GUID.
                Mesh = null;
                ex.WrapToFenterixException(new FenterixReadException($"Problem reading model data for category {mesh.MediaDescriptor.Category} with GUID {mesh.Guid}", ex));
            }
        }

        /// <summary>
        /// Returns a new adapter on each call, separate from the Mesh property.
        /// </summary>
        public IMeshModelAdapter GetMeshModelAdapter()
        {
            return _meshModelAdapterFactory();
        }
    }
}
