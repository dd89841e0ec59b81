namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Specifies the contract for a volume-view instance.
    /// </summary>
    public interface IViewInstanceData
    {
        /// <summary>
        /// Gets or sets the name of the instance.
        /// </summary>
        string InstanceName { get; set; }
        /// <summary>
        /// Gets or sets the brightness.
        /// </summary>
        double Brightness { get; set; }
        /// <summary>
        /// Gets or sets the contrast.
        /// </summary>
        double Contrast { get; set; }
    }
}
