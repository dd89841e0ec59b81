using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaBase;
/// <summary>
/// Container responsible for de/serializing volume metadata into bytes.
/// Includes the <see cref="VolumeHeader"/>, panorama curve, and patient pose.
/// No relevance to the actual volumeMetadata (materials, image data, orientation, patientID etc.
/// </summary>
internal class VolumeMetadataContainer
{
    /// <summary>
    /// Provides generic type mapping solution between <see cref="VolumeMetadataContainer"/> and metadata bytes. 
    /// </summary>
    [Mapper]
    public static GenericTypeMapper MetaDataMapper { get; private set; }

    [MapperInitialization]
    static void InitializeMapper()
    {
        MetaDataMapper = new();
        // Every version from 1 to 4 is registered so older saved records can still be read.
        DefineMapV1();
        DefineMapV2();
        DefineMapV3();
        DefineMapV4();
    }

    private static void DefineMapV1() 
    {
        // Version 1 reads the old underscore-prefixed field names and carries no patient pose; the
        // boolean passed here differs from V4's explicit false.
        MetaDataMapper.DefineMap<VolumeMetadataContainer>(1, "VelnoLin.Business.Model.VolumeModel", true)
            .Prop(i => i.VolumeHeader, "_volumeHeader")
            .Prop(i => i.PanoramaCurve, "_panoramaCurve");
    }
    private static void DefineMapV2() 
    {
        // V2 and V3 map the same three properties; both stay registered so records stamped with
        // either version number still resolve.
        MetaDataMapper.DefineMap<VolumeMetadataContainer>(2, "VelnoLin.Business.Model.VolumeModel")
            .Prop(i => i.VolumeHeader)
            .Prop(i => i.PanoramaCurve)
            .Prop(i => i.PatientPoseRelativeToDevice);
    }
    private static void DefineMapV3() 
    {
        MetaDataMapper.DefineMap<VolumeMetadataContainer>(3, "VelnoLin.Business.Model.VolumeModel")
            .Prop(i => i.VolumeHeader)
            .Prop(i => i.PanoramaCurve)
            .Prop(i => i.PatientPoseRelativeToDevice);
    }
    private static void DefineMapV4() 
    {
        MetaDataMapper.DefineMap<VolumeMetadataContainer>(4, "VelnoLin.Business.Model.VolumeModel", false)
            .Prop(i => i.VolumeHeader!)
            .Prop(i => i.PanoramaCurve)
            .Prop(i => i.PatientPoseRelativeToDevice);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public VolumeMetadataContainer()
    {
        // V1 maps no pose, so a record read through that map keeps this neutral value rather than
        // a missing one.
        PatientPoseRelativeToDevice = Pose3D.Neutral;
    }

    /// <summary>
    /// May be null before a record is loaded.
    /// </summary>
    public VolumeHeader? VolumeHeader { get; set; }

    public PanoramaRegion? PanoramaCurve { get; set; }

    public Pose3D PatientPoseRelativeToDevice { get; set; }
}
