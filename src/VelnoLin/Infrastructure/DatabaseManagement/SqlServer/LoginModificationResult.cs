using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Result of changing one login: its name, the kind of change, and the session ids of any
    /// sessions it has open.
    /// </summary>
    public class LoginModificationResult
	{
		#region Public Properties

		/// <summary>
		/// Name of the login that was modified.
		/// </summary>
		public string LoginName { get; set; }

		public SqlAccountModificationType ModificationType { get; set; }

        /// <summary>
        /// If the Login is currently active, <see cref="ActiveSessionsOfLogin"/> will contain the <c>session_ids</c> of these.
        /// </summary>
        public ICollection<int> ActiveSessionsOfLogin { get; set; }

		#endregion
	}
}
