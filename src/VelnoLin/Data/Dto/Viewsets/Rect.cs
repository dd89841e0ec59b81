using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets;

/// <summary>
/// Defines structure comprising an origin and size in 2D space.
/// </summary>
[DataContract]
public class Rect
{
    /// <summary>
    /// X-coordinate.
    /// </summary>
    [DataMember]
    public double X { get; set; }

    /// <summary>
    /// Y-coordinate.
    /// </summary>
    [DataMember]
    public double Y { get; set; }
    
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
