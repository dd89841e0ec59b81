using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// The views registered with the layout manager; one list shared by everyone that resolves it.
    /// </summary>
    public interface IViewRegistry : IList<LayoutableView>
    {
    }
}
