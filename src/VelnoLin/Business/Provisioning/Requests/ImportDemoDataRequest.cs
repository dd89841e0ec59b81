/*
 * Exposes a demo data folder and an executable path for a demo data import action through
 * IImportDemoData, with logging delegated to the shared extension helper.
 */
#region using

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class ImportDemoDataRequest : IActionRequest, IImportDemoData
	{
		public string DemoDataFolder => _demoDataFolder;
		public string SidexisExe => _sidexisExe;

		readonly string _demoDataFolder;
		readonly string _sidexisExe;

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IImportDemoData)this);
	}
}
