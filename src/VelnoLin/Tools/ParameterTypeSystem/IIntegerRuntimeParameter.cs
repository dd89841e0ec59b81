namespace VelnoLin.Tools.ParameterTypeSystem
{
	/// <summary>
	/// An integer parameter with a permitted range that can be read and written while the program runs.
	/// </summary>
	public interface IIntegerRuntimeParameter : IRuntimeParameter<int>, IIntegerMetaParameter
	{
	}
}
