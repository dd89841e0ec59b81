namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// One filter of the S4.2 image processing hints: its key and its serialized parameters.
    /// </summary>
    public class FilterInfoS42
    {
        public string FilterKey { get; set; }

        public string FilterParameter { get; set; }
    }
}
