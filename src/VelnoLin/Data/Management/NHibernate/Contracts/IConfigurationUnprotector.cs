using NHibernate.Cfg;

namespace VelnoLin.Data.Management.NHibernate.Contracts
{
	/// <summary>
	/// Unprotects credentials in NHibernate configurations.
	/// </summary>
	public interface IConfigurationUnprotector
	{
		/// <summary>
		/// Unprotect credentials in the given <paramref name="configuration"/>.
		/// </summary>
		Configuration Unprotect(Configuration configuration);
	}
}
