using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets;

/// <summary>
/// Defines structure comprising a Width and Height.
/// </summary>
[DataContract]
public class Size
{
    /// <summary>
    /// Width.
    /// </summary>
    [DataMember]
    public double Width { get; set; }

    /// <summary>
    /// Height.
    /// </summary>
    [DataMember]
    public double Height { get; set; }
}
