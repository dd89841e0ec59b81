namespace VelnoLin.Tools.ParameterTypeSystem
{
	/// <summary>
	/// A parameter chosen from a fixed set of enum values that can be read and written while the program runs.
	/// </summary>
	public interface IEnumRuntimeParameter : IRuntimeParameter<object>, IEnumMetaParameter
	{
	}
}
