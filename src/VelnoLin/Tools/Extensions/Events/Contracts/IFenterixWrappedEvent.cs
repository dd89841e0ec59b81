namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    using System;

    /// <summary>
    /// The interface for a wrapped event.
    /// </summary>
    public interface IFenterixWrappedEvent
    {
        /// <summary>
        /// Gets or sets the type of the fenterix.
        /// </summary>
        /// <value>The type of the fenterix.</value>
        Type FenterixType { get; set; }
        /// <summary>
        /// Gets or sets the name of the fenterix.
        /// </summary>
        /// <value>The name of the fenterix.</value>
        string FenterixName { get; set; }
        /// <summary>
        /// Gets or sets the type of the prism.
        /// </summary>
        /// <value>The type of the prism.</value>
        Type PrismType { get; set; }
        /// <summary>
        /// Gets or sets the name of the prism.
        /// </summary>
        /// <value>The name of the prism.</value>
        string PrismName { get; set; }
    }
}
