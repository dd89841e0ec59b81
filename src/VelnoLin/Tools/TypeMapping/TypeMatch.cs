/*
 * Gives a three-way result: no match, a top-level match, or an inherited match.
 */
namespace VelnoLin.Tools.TypeMapping
{
    internal enum TypeMatch { None, TopLevel, Inherited }
}
