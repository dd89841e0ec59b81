namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// Attenuation and grey level statistics of one material of a volume, as the S4.2 acquisition record keeps them.
    /// </summary>
    public class MaterialParameter
    {
        public MaterialParameter()
        {
        }

        public MaterialParameter(string developerReadableName, float attenuationAt50KeV, ushort mean, float? sigma)
        {
            DeveloperReadableName = developerReadableName;
            AttenuationAt50KeV = attenuationAt50KeV;
            Mean = mean;
            Sigma = sigma;
        }

        public string DeveloperReadableName { get; set; }

        public float AttenuationAt50KeV { get; set; }

        public ushort Mean { get; set; }

        public float? Sigma { get; set; }
    }
}
