/*
 * Holds a map identifier and a version number as plain settable properties.
 */
using System;

namespace VelnoLin.Tools.TypeMapping
{
    public class UsedMap
    {
        public string MapIdentifier { get; set; }
        public int Version { get; set; }
    }
}
