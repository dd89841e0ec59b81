/*
 * Describes a named string parameter with a maximum length.
 */
namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IStringMetaParameter : IMetaParameter
	{
		int MaxLength { get; }
	}
}
