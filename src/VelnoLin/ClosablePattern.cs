/*
 * Keeps a list of IClosable stakeholders and reports whether any of them objects to closing.
 * Attach, Detach and IsObjected all take the same lock on the list, so a scan never sees the list
 * change halfway through.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin
{
    internal class ClosablePattern
    {
        private readonly List<IClosable> _stakeholders = new List<IClosable>();

        public void Attach(IClosable stakeholder)
        {
            Assertion.NotNull(stakeholder, () => stakeholder);

            lock (_stakeholders)
            {
                _stakeholders.Add(stakeholder);
            }
        }

        public void Detach(IClosable stakeholder)
        {
            Assertion.NotNull(stakeholder, () => stakeholder);

            lock (_stakeholders)
            {
                _stakeholders.Remove(stakeholder);
            }
        }

        public bool IsObjected()
        {
            lock (_stakeholders)
            {
                // Any stops at the first stakeholder whose query is objected, and it gives false
                // when nothing is attached.
                return _stakeholders.Any(stakeholder => stakeholder.CanCloseQuery().IsObjected());
            }
        }
    }
}
