using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view PrintMediaView, as the modules and views use it.
    /// </summary>
    public interface IPrintMediaView : IView<IPrintMediaViewModel>
    {
    }
}
