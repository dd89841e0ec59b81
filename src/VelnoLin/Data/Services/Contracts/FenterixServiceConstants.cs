namespace VelnoLin.Data.Services.Contracts
{
	/// <summary>
	/// Shared constants that service contracts use for WCF naming.
	/// </summary>
	public static class FenterixServiceConstants
	{
		/// <summary>
		/// The base of our namespace for services
		/// </summary>
		public const string ServiceNamespace = "http://evvovik.com/imaging/fenterix/services";
	}
}
