/*
 * Holds one named property entry with the identifier and version of the map that declared it, plus
 * its values. The name getter trims a backing-field form down to the plain property name.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    public class MetaProperty
    {
        private string _name;

        internal MetaProperty(string name, string declaringMapIdentifier, int declaringMapVersion)
        {
            Name = name;
            DeclaringMapIdentifier = declaringMapIdentifier;
            DeclaringMapVersion = declaringMapVersion;
        }

        public string Name
        {
            get
            {
                // A stored name like "<Count>k__BackingField" has the marker at index 6, so
                // Substring(1, 5) returns "Count"; names without the marker pass through
                // unchanged.
                var backingFieldIndex = _name.IndexOf(">k__BackingField", StringComparison.InvariantCulture);
                if (backingFieldIndex > -1)
                {
                    return _name.Substring(1, backingFieldIndex - 1);
                }

                return _name;
            }
            set => _name = value;
        }

        public string DeclaringMapIdentifier { get; set; }

        public int DeclaringMapVersion { get; set; }

        public List<object> Values { get; set; }

        public override string ToString()
        {
            // A single value is shown directly; zero or several values show as a count, such as
            // "Children 0".
            return Name + " - " + (Values.Count != 1 ? "Children " + Values.Count : Values[0]);
        }
    }
}
