/*
 * Reads and writes a named parameter's current value, either untyped or through the generic typed
 * variant, and exposes a CanSet flag.
 */
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IRuntimeParameter : IMetaParameter
	{
		Object GetValue();

		void SetValue(object value);

		Boolean CanSet { get; }
	}

	public interface IRuntimeParameter<T> : IRuntimeParameter
	{
		new T GetValue();

		void SetValue(T value);
	}
}
