/*
 * Records where a view is focused on a media base model (view and workspace type names, a 3D focus
 * point, a display ray, a zoom and extra metadata) and converts it to and from an XML-serializable
 * data object. ToMetaDataDto keeps the model only as its Guid, so FromMetaDataDto must be handed
 * the matching model and does not read the DTO's Guid. The display ray is split into a point and a
 * direction in the DTO and rebuilt as a SimpleRay3D on restore.
 */
using System;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class ViewFocusState
    {
        public static ViewFocusState FromMetaDataDto(ViewFocusStateMetaData dto, IMediaBaseModel mediaBaseModel)
        {
            var newState = new ViewFocusState(mediaBaseModel, dto.LogicalViewTypeName, dto.LogicalWorkspaceTypeName, dto.FocusPointPosition, new SimpleRay3D(dto.DisplayFocusPosition, dto.DisplayFocusDirection), dto.Zoom);
            // Replaces the empty metadata the constructor created with the DTO's value, so a DTO
            // without metadata leaves AdditionalMetaData null.
            newState.AdditionalMetaData = dto.AdditionalMetaData;

            return newState;
        }

        /// <summary>
        /// Reads MediaBaseModel.Guid, so a state built with a null model throws here.
        /// </summary>
        public ViewFocusStateMetaData ToMetaDataDto()
        {
            return new ViewFocusStateMetaData
            {
                MediaBaseModelGuid = MediaBaseModel.Guid,
                LogicalViewTypeName = LogicalViewTypeName,
                LogicalWorkspaceTypeName = LogicalWorkspaceTypeName,
                FocusPointPosition = FocusPointPosition,
                DisplayFocusPosition = DisplayFocus.Point,
                DisplayFocusDirection = DisplayFocus.Direction,
                Zoom = Zoom,
                AdditionalMetaData = AdditionalMetaData
            };
        }

        /// <summary>
        /// Chains to the private constructor so AdditionalMetaData starts as an empty MetaObject
        /// rather than null; the other values cannot change after this.
        /// </summary>
        public ViewFocusState(IMediaBaseModel mediaBaseModel, string logicalViewTypeName, string logicalWorkspaceTypeName, Point3D focusPointPosition, SimpleRay3D displayFocus, double zoom) : this()
        {
            MediaBaseModel = mediaBaseModel;
            LogicalViewTypeName = logicalViewTypeName;
            LogicalWorkspaceTypeName = logicalWorkspaceTypeName;
            FocusPointPosition = focusPointPosition;
            DisplayFocus = displayFocus;
            Zoom = zoom;
        }

        /// <summary>
        /// Only reached through the public constructor, which needs a model and all focus values.
        /// </summary>
        private ViewFocusState()
        {
            AdditionalMetaData = new MetaObject();
        }

        public IMediaBaseModel MediaBaseModel { get; }
        public string LogicalViewTypeName { get; }
        public string LogicalWorkspaceTypeName { get; }
        public Point3D FocusPointPosition { get; }
        public SimpleRay3D DisplayFocus { get; }
        public double Zoom { get;  }

        public MetaObject AdditionalMetaData{ get; private set;}

        public override string ToString()
        {
            return $"LogicalViewTypeName: {LogicalViewTypeName}, LogicalWorkspaceTypeName: {LogicalWorkspaceTypeName}, FocusPoint: {FocusPointPosition}, DisplayFocus: {DisplayFocus}, Zoom: {Zoom}, AdditionalData: {AdditionalMetaData}";
        }
    }

    /// <summary>
    /// Serializable form of ViewFocusState: public setters and the implicit parameterless
    /// constructor let XmlSerializer fill it, each property written as an element of the same name.
    /// </summary>
    public class ViewFocusStateMetaData
	{
        [XmlElement("MediaBaseModelGuid")]
        public Guid MediaBaseModelGuid { get; set; }

        [XmlElement("LogicalViewTypeName")]
        public string LogicalViewTypeName { get; set; }

        [XmlElement("LogicalWorkspaceTypeName")]
        public string LogicalWorkspaceTypeName { get; set; }

        [XmlElement("FocusPointPosition")]
        public Point3D FocusPointPosition { get; set; }

        [XmlElement("DisplayFocusPosition")]
        public Point3D DisplayFocusPosition { get; set; }

        [XmlElement("DisplayFocusDirection")]
        public Vector3D DisplayFocusDirection{ get; set; }

        [XmlElement("Zoom")]
        public double Zoom { get; set; }

        [XmlElement("AdditionalMetaData")]
        public MetaObject AdditionalMetaData { get; set; }

        /// <summary>
        /// Prints the display position only, not the direction.
        /// </summary>
        public override string ToString()
        {
            return $"MediaBaseModel: {MediaBaseModelGuid}, LogicalViewTypeName: {LogicalViewTypeName}, LogicalWorkspaceTypeName: {LogicalWorkspaceTypeName}, FocusPoint: {FocusPointPosition}, DisplayFocus: {DisplayFocusPosition}, Zoom: {Zoom}, AdditionalData: {AdditionalMetaData}";
        }
    }
}
