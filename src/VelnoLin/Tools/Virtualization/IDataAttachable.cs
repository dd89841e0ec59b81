namespace VelnoLin.Tools.Virtualization
{
    /// <summary>
    /// The in modifier makes the interface contravariant, so a handler of a base type accepts
    /// derived data.
    /// </summary>
    public interface IDataAttachable<in T>
    {
        /// <summary>
        /// Attaches the data.
        /// </summary>
        /// <param name="data">The data.</param>
        void AttachData(T data);
    }
}
