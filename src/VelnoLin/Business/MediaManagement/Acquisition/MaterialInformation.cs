/*
 * Immutable record of one material's values: a name, an attenuation at 50 keV, a mean and an
 * optional sigma. The constructor sets all of them and nothing changes them afterwards.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
	public class MaterialInformation : IMaterialInformation
	{
		public MaterialInformation(string developerReadableName, float attenuationAt50KeV, ushort mean,
			float? sigma)
		{
			DeveloperReadableName = developerReadableName;
			AttenuationAt50KeV = attenuationAt50KeV;
			Mean = mean;
			Sigma = sigma;
		}

		public string DeveloperReadableName { get; }

		public float AttenuationAt50KeV { get; }

		public ushort Mean { get; }

		/// <summary>
		/// Null when no sigma is known, whereas Mean is a non-nullable unsigned 16-bit value.
		/// </summary>
		public float? Sigma { get; }
	}
}
