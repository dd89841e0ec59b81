/*
 * Declares an empty view model typed to WrappingExportPlugin.
 */
namespace Evvovik.Api.Planning.V3.Internal.Export.Custom
{
    using VelnoLin.Presentation.Common;

    internal class WrappingExportViewModel : ViewModelBase<WrappingExportPlugin>
    {}
}
