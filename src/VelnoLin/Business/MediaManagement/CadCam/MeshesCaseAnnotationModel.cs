/*
 * Holds a set of mesh annotation models together with the transformation they all share, plus
 * request properties that observers pick up through PropertyChanged. Each public setter notifies
 * on assignment, except that SetCadCamRotation updates the transformation silently by raising an
 * internal flag around its own assignment. The model can be tied to at most one media frame at a
 * time through AssociateWith, and subclasses learn of that change through
 * OnMediaFrameObjectChanged.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.CadCam
{
    public class MeshesCaseAnnotationModel : NotifyPropertyChangedBase, IMeshesCaseAnnotationModel
    {
        /// <summary>
        /// True only while SetCadCamRotation makes its assignment; the MeshesTransformation setter
        /// reads it to skip its notification.
        /// </summary>
        private bool _isInternalUpdateFlag;

        private IMediaFrameModel _mediaFrameObject;

        private readonly List<IMeshAnnotationModel> _meshAnnotationModels;

        private Matrix3D _meshesTransformation;

        private MeshRotationRequest _currentMeshRotationRequest;

        public MeshesCaseAnnotationModel(Matrix3D meshesTransformation)
        {
            _meshAnnotationModels = new List<IMeshAnnotationModel>();
            _meshesTransformation = meshesTransformation;
        }
        /// <inheritdoc />
        public void AddCadCamMesh(IMeshAnnotationModel meshModel)
        {
            // There is no null or duplicate check here, so adding the same model twice lists it
            // twice in CadCamMeshes.
            _meshAnnotationModels.Add(meshModel);
        }
        /// <inheritdoc />
        public List<IMeshAnnotationModel> CadCamMeshes => _meshAnnotationModels;

        /// <inheritdoc />
        public Matrix3D MeshesTransformation
        {
            get => _meshesTransformation;
            set
            {
                _meshesTransformation = value;
                // Only the assignment made inside SetCadCamRotation stays silent; every other
                // assignment notifies.
                if (_isInternalUpdateFlag)
                    return;
                RaisePropertyChanged(nameof(MeshesTransformation));
            }
        }

        /// <inheritdoc />
        public MeshRotationRequest MeshesRotationRequest
        {
            get => _currentMeshRotationRequest;
            set
            {
                _currentMeshRotationRequest = value;
                // Notifies on every assignment, even when the value is unchanged, so setting the
                // same request again is still seen by listeners.
                RaisePropertyChanged(nameof(MeshesRotationRequest));
            }
        }

        private bool _resetRotationRequest;
        /// <inheritdoc />
        public bool ResetRotationRequest
        {
            get => _resetRotationRequest;
            set
            {
                // Like the other request properties, this notifies on every set, whether the flag
                // goes to true or back to false.
                _resetRotationRequest = value;
                RaisePropertyChanged(nameof(ResetRotationRequest));
            }
        }

        private bool _resetRotationControlRequest;
        /// <inheritdoc />
        public bool ResetRotationControlRequest
        {
            get => _resetRotationControlRequest;
            set
            {
                _resetRotationControlRequest = value;
                RaisePropertyChanged(nameof(ResetRotationControlRequest));
            }
        }

        /// <inheritdoc />
        public IMediaFrameModel MediaFrameObject
        {
            get => _mediaFrameObject;
            private set
            {
                var old = _mediaFrameObject;
                // The same reference means no hook call and no notification; otherwise the hook
                // runs with the old and new values before PropertyChanged is raised.
                if (_mediaFrameObject == value) return;
                _mediaFrameObject = value;
                OnMediaFrameObjectChanged(old, _mediaFrameObject);
                RaisePropertyChanged(nameof(MediaFrameObject));
            }
        }

        /// <inheritdoc />
        public void AssociateWith(IMediaFrameModel mediaFrameObject)
        {
            // Rejects only a second non-null frame: associating A and then B throws, while A and
            // then null clears the link, after which B succeeds.
            if (MediaFrameObject != null && mediaFrameObject != null)
                throw new FenterixInvalidArgumentException("CadCamCase is already associated with another frame, cannot add it!");
            MediaFrameObject = mediaFrameObject;
        }

        /// <inheritdoc />
        public virtual void OnMediaRootChanged(Contracts.MediaBase.IMediaBaseModel oldValue,
            Contracts.MediaBase.IMediaBaseModel newValue)
        {
        }

        /// <summary>
        /// Empty hook for subclasses, called from the MediaFrameObject setter before it raises
        /// PropertyChanged.
        /// </summary>
        protected virtual void OnMediaFrameObjectChanged(IMediaFrameModel oldMediaFrameObject,
            IMediaFrameModel newMediaFrameObject)
        {
        }

        public void SetCadCamRotation(Matrix3D rotationMatrix)
        {
            // The assignment made here raises no change notification; the flag is cleared
            // afterwards, so outside assignments do raise one.
            _isInternalUpdateFlag = true;
            MeshesTransformation = rotationMatrix;
            _isInternalUpdateFlag = false;
        }
    }
}
