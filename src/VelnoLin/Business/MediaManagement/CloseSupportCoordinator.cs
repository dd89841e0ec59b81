namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Tells the media layer whether the applications of this process are closing, so that work started by the
    /// last events of a session is skipped.
    /// </summary>
    public sealed class CloseSupportCoordinator
    {
        public static CloseSupportCoordinator Instance { get; } = new CloseSupportCoordinator();

        public bool AreApplicationsClosing { get; set; }
    }
}
