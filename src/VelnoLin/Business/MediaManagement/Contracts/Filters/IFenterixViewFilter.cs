using VelnoLin.Tools;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// View filter run on a buffer; input and output are set before each Apply.
    /// </summary>
    public interface IFenterixViewFilter : IFenterixFilter, IDisposable
    {
        /// <summary>
        /// Tries to create a custom filter UI. If no custom UI exists <see langword="null"/> can be returned;
        /// </summary>
        /// <remarks>
        /// This allows advanced filter UI controls to be created like the
        /// custom UI that adjusts the pixel-value mapping with the histogram filter.
        /// There can be only one custom UI at any time per filter instance.
        /// </remarks>
        object TryCreateCustomFilterUi();

        /// <summary>
        /// Sets the input for this filter. MUST be called prior Apply().
        /// </summary>
        void SetInput(IFilterData inputModel);

        /// <summary>
        /// Sets the output destination for this filter. MUST be called prior Apply().
        /// </summary>
        void SetOutput(IFilterData outputModel);

        /// <summary>
        /// Compares filter configuration, used to decide whether a chain matches the default.
        /// </summary>
        bool IsEqualTo(IFenterixViewFilter other);
    }
}
