namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    /// <summary>
    /// One entry of the automatic post-processing settings: whether it applies after acquisition
    /// and the brightness it sets.
    /// </summary>
    public class AutoPostProcItemModel
    {
        public bool Autopost { get; set; }

        public int Brightness { get; set; }
    }
}
