/*
 * Holds two fixed settings chosen at construction: which DeserializationBehavior to apply, and
 * whether type names are written into serialized output. Neither can change afterwards.
 */
namespace VelnoLin.Tools.Extensions.Communication
{
    public class DtoMetadataConfiguration
    {
        readonly bool _includeTypeNamesInSerialization;
        readonly DeserializationBehavior _deserializationBehavior;

        /// <summary>
        /// Both arguments are stored as given, with no validation.
        /// </summary>
        public DtoMetadataConfiguration(
            DeserializationBehavior deserializationBehavior,
            bool includeTypeNamesInSerialization
            )
        {
            _deserializationBehavior = deserializationBehavior;
            _includeTypeNamesInSerialization = includeTypeNamesInSerialization;
        }

        public bool IncludeTypeNamesInSerialization { get { return _includeTypeNamesInSerialization; } }
        public DeserializationBehavior DeserializationBehavior { get { return _deserializationBehavior; } }
    }
}
