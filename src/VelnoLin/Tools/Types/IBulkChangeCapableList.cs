using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary> A list whose changes can be grouped into one bulk change </summary>
    public interface IBulkChangeCapableList<T> : IList<T>, IBulkChangeCapable
    {
    }
}
