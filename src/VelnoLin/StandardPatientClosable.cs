/*
 * Decides whether a patient can be closed by pooling the close queries of all attached
 * stakeholders and requiring the pooled result not to be objected. Unlike ClosablePattern, it
 * takes no lock and does no null checks.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin
{
    public class StandardPatientClosable : IPatientClosable
    {
        private readonly List<IClosable> _stakeholder = new List<IClosable>();

        public void AttachPatientClosingStakeholder(IClosable stakeholder)
        {
            // Duplicates are kept, and Remove drops only the first matching entry.
            _stakeholder.Add(stakeholder);
        }

        public void DetachPatientClosingStakeholder(IClosable stakeholder)
        {
            _stakeholder.Remove(stakeholder);
        }

        public bool IsPatientClosable()
        {
            return _stakeholder.SelectMany(closable => closable.CanCloseQuery())
                               .IsObjected() == false;
        }
    }
}
