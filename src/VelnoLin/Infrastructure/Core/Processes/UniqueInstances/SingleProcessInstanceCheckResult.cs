/*
 * Immutable pairing of a UniqueProcessInstanceCheckEnum outcome with a text detail, both set once
 * in the constructor and exposed through read-only properties.
 */
namespace VelnoLin.Infrastructure.Core.Processes.UniqueInstances
{
    public class SingleProcessInstanceCheckResult
    {
        private readonly UniqueProcessInstanceCheckEnum _checkResult;
        private readonly string _additionalInfo;

        public SingleProcessInstanceCheckResult(UniqueProcessInstanceCheckEnum checkResult, string additionalInfo)
        {
            _checkResult = checkResult;
            _additionalInfo = additionalInfo;
        }
                                          
        public UniqueProcessInstanceCheckEnum CheckResult => _checkResult;
        public string AdditionalInfo => _additionalInfo;
    }
}
