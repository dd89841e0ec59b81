using System;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Interface for model objects that support ImageBehind.
    /// </summary>
    public interface ISidexis3GAppModel
    {
        /// <summary>
        /// Source of the image drawn behind the model's view.
        /// </summary>
        System.Uri ImageUri { get; }
    }
}
