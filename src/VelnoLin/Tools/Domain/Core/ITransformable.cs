/*
 * Lets callers read an object's current Transformation without changing it.
 */
namespace VelnoLin.Tools.Domain.Core
{
    public interface ITransformable
    {
        /// <summary>
        /// Only a getter is declared, so callers cannot set it.
        /// </summary>
        Transformation CurrentTransform { get; }
    }
}
