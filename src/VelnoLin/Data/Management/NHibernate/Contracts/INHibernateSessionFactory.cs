using NHibernate;

namespace VelnoLin.Data.Management.NHibernate.Contracts
{
	/// <summary>
	/// Provides new NHibernate sessions and table information for data transfer objects.
	/// </summary>
	public interface INHibernateSessionFactory
	{
		/// <summary>
		/// Gets a new session.
		/// </summary>
		ISession GetNewSession();

		/// <summary>
		/// Gets a new stateless session.
		/// </summary>
		IStatelessSession GetNewStatelessSession();

		/// <summary>
		/// Gets the table name for the given dto name.
		/// </summary>
		/// <param name="dtoName">Name of the dto.</param>
		string GetTableName(string dtoName);

		/// <summary>
		/// Determines whether the dto with the given name has a child collection.
		/// </summary>
		/// <param name="dtoName">Name of the dto.</param>
		/// <returns><c>true</c> if the dto has a child collection; otherwise, <c>false</c>.</returns>
		bool HasChildCollection(string dtoName);
	}
}
