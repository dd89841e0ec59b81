/*
 * Exposes a named bool through caller-supplied get and set delegates, adding no rules.
 */
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    internal class BooleanParameter : BaseParameter<bool>, IBooleanRuntimeParameter
    {
        public BooleanParameter(string name, Func<bool> getValue, Action<bool> setValue) : base(name, getValue, setValue) { }
    }
}
