/*
 * Pairs a generic class map with a type match as one immutable value: both are set once in the
 * constructor and only exposed through read-only properties.
 */
namespace VelnoLin.Tools.TypeMapping
{
    internal class GenericClassMapTypeMatchPair
    {
        private readonly IGenericClassMap _genericClassMap;
        private readonly TypeMatch _typeMatch;

        public GenericClassMapTypeMatchPair(IGenericClassMap genericClassMap, TypeMatch typeMatch)
        {
            _genericClassMap = genericClassMap;
            _typeMatch = typeMatch;
        }

        public IGenericClassMap GenericClassMap => _genericClassMap;

        public TypeMatch TypeMatch => _typeMatch;
    }
}
