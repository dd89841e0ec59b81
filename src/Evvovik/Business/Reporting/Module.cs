/*
 * Declares the Business.Reporting module through its attribute; the empty class adds nothing to
 * FenterixModuleBase.
 */
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Business.Reporting
{
	[FenterixModule(ModuleName = "Business.Reporting")]
	public class Module : FenterixModuleBase
	{
		public Module()
		{ }
	}
}
