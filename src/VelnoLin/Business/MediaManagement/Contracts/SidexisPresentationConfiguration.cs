using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.SidexisPresentationConfiguration;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	/// <summary>
	/// The presentation settings of the program: how much rendering quality the media frames trade for speed.
	/// </summary>
	public class SidexisPresentationConfiguration : IVersionableConfiguration
	{
		public VisualizationPerformanceMode PerformanceMode { get; set; } = VisualizationPerformanceMode.HIGH;

		public string TypeIdentifier => "SidexisPresentationConfiguration";
	}
}
