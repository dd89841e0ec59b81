namespace VelnoLin.Tools.ParameterTypeSystem
{
	/// <summary>
	/// An on/off parameter that can be read and written while the program runs.
	/// </summary>
	public interface IBooleanRuntimeParameter : IRuntimeParameter<bool>
	{
	}
}
