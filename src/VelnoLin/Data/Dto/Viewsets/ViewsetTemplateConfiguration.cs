using VelnoLin.Tools;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets;

/// <summary>
/// Dto definition of a Viewset template.
/// </summary>
[DataContract]
public class ViewsetTemplateConfiguration
{
    /// <summary>
    /// List of templates (ContentItemNames of MediaDescriptor) that should use the described template configuration.
    /// </summary>
    [DataMember]
    public List<ViewsetTemplateDto> Templates { get; set; }

    /// <summary>
    /// Countdown in seconds for a single acquisition.
    /// </summary>
    [DataMember]
    public int ExposureCountdownInSeconds { get; set; }

    /// <summary>
    /// Defines whether the guidance image should be shown before starting a capture.
    /// </summary>
    [DataMember]
    public bool ShowGuidanceImage { get; set; }
    
    /// <summary>
    /// Holder system with which this Viewset is acquired.
    /// </summary>
    [DataMember]
    public SensorHolderSystem SensorHolderSystem { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ViewsetTemplateConfiguration()
    {
            // DataContractSerializer skips constructors, so these defaults hold only for objects
            // built in code; a deserialized one missing a member gets null, zero or false.
            // Templates starts empty so callers can add without a null check.
            Templates = new List<ViewsetTemplateDto>();
            ExposureCountdownInSeconds = 5;
            ShowGuidanceImage = true;
            SensorHolderSystem = SensorHolderSystem.AimRight;
    }
}
