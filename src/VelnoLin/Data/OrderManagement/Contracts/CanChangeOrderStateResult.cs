namespace VelnoLin.Data.OrderManagement.Contracts
{

    /// <summary>
    /// Only Ok means the change may go ahead; the two failure values differ only in whether the
    /// client is told about it.
    /// </summary>
    public enum CanChangeOrderStateResult
    {
        /// <summary>
        ///     Ok
        /// </summary>
        Ok,

        /// <summary>
        ///     If the action failed and the client needs to be informed about it
        /// </summary>
        ThrowOnFail,

        /// <summary>
        ///     If the action failed but the client dosen't need to registered the failed order in the
        ///     alarm list.
        /// </summary>
        SuppressOnFail
    }
}
