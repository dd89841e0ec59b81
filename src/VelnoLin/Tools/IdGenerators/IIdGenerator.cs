namespace VelnoLin.Tools.IdGenerators
{
    /// <summary>
    /// Interface for Generators to create a unique Id
    /// </summary>
    /// <typeparam name="TId">
    /// The type Id
    /// </typeparam>
    public interface IIdGenerator<TId>
    {
        /// <summary>
        /// Creates an unique id
        /// </summary>
        /// <param name="keyInput">
        /// Key input can be empty or filled with some object to help 
        /// to build an unique key. keyInput will be ignored by some generators
        /// </param>
        /// <param name="additionalIdInfo">
        /// Optionally modifier to distinct keys
        /// </param>
        /// <returns></returns>
        TId Create<TIdTypeInstance>(TIdTypeInstance keyInput, TId additionalIdInfo = default(TId));
    }
}
