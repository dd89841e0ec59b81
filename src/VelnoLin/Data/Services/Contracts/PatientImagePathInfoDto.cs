/*
 * Serializable data contract that carries a single Path string.
 */
namespace VelnoLin.Data.Services.Contracts
{
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class PatientImagePathInfoDto
    {
        [DataMember]
        public string Path { get; set; }
    }
}
