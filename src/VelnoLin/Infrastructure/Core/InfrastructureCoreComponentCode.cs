namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    ///     Container for the codes of the Components which are in charge of the event codes
    /// </summary>
    public static class InfrastructureCoreComponentCode
    {
        #region Public Constants

        /// <summary>
        ///     <see cref="LocalPathName" />
        /// </summary>
        public const int LocalPathName = -50;

        /// <summary>
        ///     <see cref="UncName" />
        /// </summary>
        public const int UncName = -51;

        /// <summary>
        ///     <see cref="ShareHandler" />
        /// </summary>
        public const int ShareHandler = -52;

        #endregion
    }
}
