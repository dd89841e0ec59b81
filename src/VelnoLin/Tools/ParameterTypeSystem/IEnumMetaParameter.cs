/*
 * Describes a named parameter whose values come from an EnumValue sequence.
 */
using System.Collections.Generic;

namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IEnumMetaParameter : IMetaParameter
	{
		IEnumerable<EnumValue> EnumValues { get; }
	}
}
