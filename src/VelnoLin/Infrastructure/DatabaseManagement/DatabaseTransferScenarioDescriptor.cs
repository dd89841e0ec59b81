namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Plain settings holder for one transfer; nothing here checks that the flags agree with each
    /// other or with the scenario.
    /// </summary>
    public class DatabaseTransferScenarioDescriptor
    {
        #region Fields

        private DatabaseTransferScenario _databaseTransferScenario;
        /// <summary>
        /// All flags start false, meaning local source, local target and not the same server until
        /// they are set.
        /// </summary>
        private bool _exprToMirror, _isRemoteSourceServer, _isRemoteTargetServer, _remoteSourceEqualsRemoteTargetServer;

        #endregion


        #region Properties
        /// <summary>
        /// Transfer scenario.
        /// </summary>
        public DatabaseTransferScenario Scenario
        {
            get { return _databaseTransferScenario; }
            set { _databaseTransferScenario = value; }
        }


        /// <summary>
        /// Indicates wether , scenario is EXPR to client or EXPR to server.
        /// </summary>
        public bool Expr
        {
            get { return _exprToMirror; }
            set { _exprToMirror = value; }
        }


        /// <summary>
        /// Indicates whether the source server is a remote server.
        /// </summary>
        public bool IsRemoteSourceServer
        {
            get { return _isRemoteSourceServer; }
            set { _isRemoteSourceServer = value; }
        }


        /// <summary>
        /// Indicates whether the target server is a remote server.
        /// </summary>
        public bool IsRemoteTargetServer
        {
            get { return _isRemoteTargetServer; }
            set { _isRemoteTargetServer = value; }
        }


        /// <summary>
        /// Indicates whether the remote source server and the remote target server are the same server.
        /// </summary>
        public bool RemoteSourceServerEqualsRemoteTargetServer
        {
            // Only relevant when both the source and the target are remote; the setter does not
            // enforce this and accepts true in any case.
            get { return _remoteSourceEqualsRemoteTargetServer; }
            set { _remoteSourceEqualsRemoteTargetServer = value; }
        }

        #endregion
    }
}
