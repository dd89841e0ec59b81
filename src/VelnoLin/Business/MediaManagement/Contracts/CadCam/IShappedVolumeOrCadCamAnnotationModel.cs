/*
 * Declares the contracts for displaying and importing CAD/CAM surface meshes. A per-mesh
 * annotation wraps an IMeshModel and carries its display state: opacity, visibility, selection,
 * focus, color, texture, normal and winding flags. A case-level container holds those annotations
 * together with one shared transformation and rotation requests, and is tied to a media frame. An
 * editor result carries per-mesh import settings. CadCamMeshDescriptor classifies each mesh and is
 * shared by the annotation, the import settings and IMeshModel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    public enum CadCamMeshDescriptor
    {
        /// <summary>
        /// UNSPECIFIED is the first member, so it is the value a default-initialized field of this
        /// enum holds.
        /// </summary>
        UNSPECIFIED, UPPER_JAW, LOWER_JAW, BUCCAL, OTHER
    }

    public interface IMeshAnnotationModel : INotifyPropertyChanged
    {
        System.Guid GUID { get; }
        IMeshModel MeshModel { get; }
        double Opacity { get; set; }
        bool IsVisible { get; set; }
        bool IsSelected { get; set; }
        bool IsFocused { get; set; }
        string Description { get; }
        bool FlipNormal { get; set; }
        bool SwapVertexOrdering { get; set; }
        CadCamMeshDescriptor ModelType { get; set; }
        bool UseTexture { get; set; }
        System.Windows.Media.Color MeshColor { get; set; }
        System.Windows.Media.Color DefaultMeshColor { get; }
        string Name { get; set; }
        int ID { get; }
        void AddEventHandler(PropertyChangedEventHandler eventHandler);
        void RemoveEventHandler(PropertyChangedEventHandler eventHandler);
        bool IsRelevantPropertyForSession(string propertyName);
    }

    public interface IMeshesCaseAnnotationModel : INotifyPropertyChanged
    {
        List<IMeshAnnotationModel> CadCamMeshes { get; }
        /// <summary>
        /// No per-mesh transformation is declared; this case-level matrix is the only one, so all
        /// meshes in CadCamMeshes share it.
        /// </summary>
        Matrix3D MeshesTransformation { get; set; }
        MeshRotationRequest MeshesRotationRequest { get; set; }
        bool ResetRotationRequest { get; set; }
        bool ResetRotationControlRequest { get; set; }
        void AddCadCamMesh(IMeshAnnotationModel mesh);
        MediaFrame.Base.IMediaFrameModel MediaFrameObject { get; }
        void AssociateWith(MediaFrame.Base.IMediaFrameModel mediaFrameObject);
        void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue);
        void SetCadCamRotation(Matrix3D rotationMatrix);
    }

    public interface ICadCamMeshSetting
    {
        CadCamMeshDescriptor CadCamModelType { get; set; }

        System.Guid Id { get; }

        string Name { get; }

        bool AcceptForImport { get; set; }
    }

    public interface ICadCamEditorResult
    {
        bool FlipNormals { get; set; }
        Matrix3D MeshTransformation { get; set; }
        List<ICadCamMeshSetting> MeshSettings { get; set; }
    }

    
}
