using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets;

/// <summary>
/// Dto defining a Viewset.
/// </summary>
[DataContract]
public class ViewsetDto
{
    /// <summary>
    /// Total Size of the Viewset.
    /// </summary>
    [DataMember]
    public Size TotalSize { get; set; }

    /// <summary>
    /// All the ViewBoxes this Viewset is defined of.
    /// </summary>
    [DataMember]
    public List<ViewBoxDto> ViewBoxes { get; set; }

    /// <summary>
    /// ContentItemName of the MediaDescriptor this Viewset was taken of.
    /// </summary>
    [DataMember]
    public string AssociatedMediaDescriptorName { get; set; }
}
