/*
 * Input for creating a constancy check, naming its acceptance parent by Guid rather than by
 * object.
 */
using System;

namespace VelnoLin.Api.DeviceService.V2.Types;
public class NewConstancyQualityCheckInfo
{
    /// <summary>
    /// Allows construction through object initializers or serializers.
    /// </summary>
    public NewConstancyQualityCheckInfo()
    {
    }

    public NewConstancyQualityCheckInfo(string description, Guid acceptanceQualityCheck)
    {
        Description = description;
        AcceptanceQualityCheck = acceptanceQualityCheck;
    }

    public string Description { get; set; }

    public Guid AcceptanceQualityCheck { get; set; }
}
