/*
 * Describes a named double parameter with minimum and maximum values.
 */
namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IDoubleMetaParameter : IMetaParameter
	{
		double MinValue { get; }

		double MaxValue { get; }
	}
}
