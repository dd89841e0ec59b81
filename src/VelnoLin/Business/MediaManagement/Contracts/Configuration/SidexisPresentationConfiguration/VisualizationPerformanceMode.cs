/*
 * Three ordered performance levels for visualization, from LOW to HIGH.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.SidexisPresentationConfiguration
{
    public enum VisualizationPerformanceMode
    {
        LOW, MID, HIGH
    }
}
