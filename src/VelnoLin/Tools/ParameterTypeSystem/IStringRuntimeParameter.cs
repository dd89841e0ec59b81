namespace VelnoLin.Tools.ParameterTypeSystem
{
	/// <summary>
	/// A text parameter with a maximum length that can be read and written while the program runs.
	/// </summary>
	public interface IStringRuntimeParameter : IRuntimeParameter<string>, IStringMetaParameter
	{
	}
}
