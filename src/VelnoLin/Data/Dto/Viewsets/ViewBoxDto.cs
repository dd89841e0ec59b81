using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets;

/// <summary>
/// Dto defining a ViewBox.
/// </summary>
[DataContract]
public class ViewBoxDto
{
    /// <summary>
    /// Frame of the ViewBox.
    /// </summary>
    [DataMember]
    public Rect Frame { get; set; }

    /// <summary>
    /// Anatomic region to which this ViewBox applies.
    /// </summary>
    [DataMember]
    public string AnatomicRegion { get; set; }

    /// <summary>
    /// LogicalName of the MediaDescriptor this ViewBox is intended to preview.
    /// </summary>
    [DataMember]
    public string MediaDescriptorLogicalName { get; set; }

    /// <summary>
    /// Order in which the ViewBox should be sorted.
    /// </summary>
    [DataMember]
    public int OrderPosition { get; set; }

    /// <summary>
    /// Sensor rotation in degrees.
    /// </summary>
    [DataMember]
    public int? SensorRotation { get; set; }
    
    /// <summary>
    /// GUID of the image associated with this ViewBox.
    /// </summary>
    [DataMember]
    public Guid AssociatedImageGuid { get; set; }
}
