/*
 * Pairs a patient record with its token so both travel together as one value.
 */
namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    using VelnoLin.Data.Dto;

    using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

    internal class PatientWithToken
    {
        public PatientDto Patient { get; set; }

        public INToken Token { get; set; }
    }
}
