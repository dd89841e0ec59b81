/*
 * Maps the Doctor, DentalAssistant and RadiologyTech roles to their localized display names from
 * BasicResources.
 */
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Common.Contracts.Extensions
{
    public static class RoleModelExtensions
    {
        public static string ToDisplayName(this RoleNames role)
        {
            if (role == RoleNames.Doctor)
            {
                return BasicResources.Doctor;
            }
            else if (role == RoleNames.DentalAssistant)
            {
                return BasicResources.DentalAssistant;
            }
            else if (role == RoleNames.RadiologyTech)
            {
                return BasicResources.RadiologyTech;
            }
            // Any other role yields an empty string rather than an exception.
            return  string.Empty;
        }
    }
}
