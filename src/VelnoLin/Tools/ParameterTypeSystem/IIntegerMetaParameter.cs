/*
 * Describes a named integer parameter with minimum and maximum values.
 */
namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IIntegerMetaParameter : IMetaParameter
	{
		int MinValue { get; }

		int MaxValue { get; }
	}
}
