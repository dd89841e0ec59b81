namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// The simplest ITransformable: it only holds a transformation, e.g. to make one the parent of another.
    /// </summary>
    public class BasicTransform : ITransformable
    {
        public BasicTransform(Transformation transformation)
        {
            CurrentTransform = transformation;
        }

        public Transformation CurrentTransform { get; }
    }
}
