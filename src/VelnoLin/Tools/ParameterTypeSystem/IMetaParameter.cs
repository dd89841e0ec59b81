/*
 * Base contract for parameter descriptions; each one carries a name.
 */
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
	public interface IMetaParameter
	{
		String Name { get; }
	}
}
