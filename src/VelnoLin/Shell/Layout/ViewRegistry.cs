using System.Collections.ObjectModel;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// The registered views in the order of their registration.
    /// </summary>
    public class ViewRegistry : Collection<LayoutableView>, IViewRegistry
    {
    }
}
