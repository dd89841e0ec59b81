/*
 * Decides whether a stored map applies. A MetaObject matches when its version equals Version and
 * either its MapIdentifier or that identifier cut at the first comma equals FixedMapIdentifier.
 * GetMatch ranks a runtime type as exact, derived or unrelated to TargetType.
 */
using System;
using System.Linq;

using MapPath = System.String;

namespace VelnoLin.Tools.TypeMapping
{
    internal class MapIdentification
    {
        public MapIdentification(Type targetType, int version, string fixedMapIdentifier) =>
            (TargetType, Version, FixedMapIdentifier) = (targetType, version, fixedMapIdentifier);

        public Type TargetType { get; private set; }

        /// <summary>
        /// This is a fixed map identifyer, it corresponds to the type that is being mapped.
        /// </summary>
        public MapPath FixedMapIdentifier { get; private set; }

        public int Version { get; private set; }

        /// <summary>
        /// checks if the identifier corresponds to the metaobject.
        /// </summary>
        public bool IsIdentifierMapFor(MetaObject metaObject) => metaObject.Version == Version &&
                                                                 (FixedMapIdentifier == metaObject.MapIdentifier ||
                                                                  FixedMapIdentifier == GetTypeName(metaObject));

        /// <summary>
        /// Unlike the MetaObject overload, this compares the identifier exactly, with no comma
        /// trimming.
        /// </summary>
        public bool IsIdentifierMapFor(MapPath mapIdentifier, int version) =>
            (Version == version) && FixedMapIdentifier == mapIdentifier;

        public TypeMatch GetMatch(Type type)
        {
            if (TargetType == type) return TypeMatch.TopLevel;
            // This runs after the equality test so an exact type always ranks TopLevel;
            // IsAssignableFrom also holds for subclasses and implemented interfaces.
            if (TargetType.IsAssignableFrom(type)) return TypeMatch.Inherited;
            return TypeMatch.None;
        }

        private static string GetTypeName(object metaObject)
        {
            // An identifier starting with the RangeWithDefault-of-Double prefix becomes the
            // angle-bracket name; others keep only the text before the first comma, so "A.B, Asm"
            // gives "A.B".
            if (((MetaObject)metaObject).MapIdentifier.StartsWith("VelnoLin.Tools.Types.RangeWithDefault`1[[System.Double")) return "VelnoLin.Tools.Types.RangeWithDefault<double>";
            return ((MetaObject)metaObject).MapIdentifier.Split(new[] { ',' }).First();
        }
    }
}
