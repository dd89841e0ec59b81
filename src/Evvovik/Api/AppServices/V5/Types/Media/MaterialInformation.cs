/*
 * Describes one material by a name, attenuation at 50 keV, a mean and an optional sigma. The
 * properties are get-only, so only the four-argument constructor fills them; the parameterless one
 * leaves nulls and zeros.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class MaterialInformation
    {
        public MaterialInformation()
        {
        }

        public MaterialInformation(string developerReadableName, float attenuationAt50KeV, ushort mean, float? sigma)
        {
            DeveloperReadableName = developerReadableName;
            AttenuationAt50KeV = attenuationAt50KeV;
            Mean = mean;
            Sigma = sigma;
        }

        public string DeveloperReadableName { get; }

        public float AttenuationAt50KeV { get; }

        public ushort Mean { get; }

        public float? Sigma { get; }
    }
}
