/*
 * Lets parties register IClosable objects that take part in deciding whether the patient may be
 * closed.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientClosable
    {
        void AttachPatientClosingStakeholder(IClosable stakeholder);

        void DetachPatientClosingStakeholder(IClosable stakeholder);

        bool IsPatientClosable();
    }
}
