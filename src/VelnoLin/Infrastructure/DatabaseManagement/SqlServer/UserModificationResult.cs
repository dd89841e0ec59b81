/*
 * Reports, for one database user, what kind of account change was made and which schemas that user
 * owns.
 */
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public class UserModificationResult
	{
		private string _userName;
		private SqlAccountModificationType _modificationType;
		/// <summary>
		/// No default collection is created, so OwnedSchemas is null until a caller assigns one.
		/// </summary>
		private ICollection<string> _ownedSchemas;

		public string UserName
		{
			get => _userName;
			set => _userName = value;
		}

		public SqlAccountModificationType ModificationType
		{
			get => _modificationType;
			set => _modificationType = value;
		}

		public ICollection<string> OwnedSchemas
		{
			get => _ownedSchemas;
			set => _ownedSchemas = value;
		}
	}
}
