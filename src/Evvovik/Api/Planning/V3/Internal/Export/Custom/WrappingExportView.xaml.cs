/*
 * Exposes a content control as the IView side of a view and view model pair by storing the view
 * model in DataContext.
 */
namespace Evvovik.Api.Planning.V3.Internal.Export.Custom
{
    using System.Windows.Controls;
    using VelnoLin.Presentation.Common.Contracts;

    internal class WrappingExportView : ContentControl, IView<WrappingExportViewModel>
    {

        #region IView<WrappingExportViewModel> Members

        /// <summary>
        /// Returns null when DataContext holds any other type.
        /// </summary>
        public WrappingExportViewModel ViewModel { get { return DataContext as WrappingExportViewModel; } set { DataContext = value; } }

        #endregion IView<WrappingExportViewModel> Members
    }
}
