namespace VelnoLin.Tools.ParameterTypeSystem
{
	/// <summary>
	/// A double parameter with a permitted range that can be read and written while the program runs.
	/// </summary>
	public interface IDoubleRuntimeParameter : IRuntimeParameter<double>, IDoubleMetaParameter
	{
	}
}
