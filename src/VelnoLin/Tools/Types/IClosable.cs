using System.Collections.Generic;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Simple interface with three methods for controlling how on object knows when
    /// to shut itself off.
    /// </summary>
    public interface IClosable
    {
        /// <summary>
        /// Each returned objection is a reason not to close; an empty result lets closing go ahead.
        /// </summary>
        IEnumerable<QueryObjection> CanCloseQuery();

        /// <summary>
        /// Performed while closing -- before the user exits
        /// </summary>
        void OnClosing();

        /// <summary>
        /// Performed just before the System exits -- after the user has committed to exiting
        /// </summary>
        void OnClosed();
    }
}
