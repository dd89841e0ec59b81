namespace VelnoLin.Tools.Extensions.Debugging.Contracts
{
    /// <summary>
    /// Registers objects so they show up in the debug object context.
    /// </summary>
    public interface IDebugRegistrar
    {
        /// <summary>
        /// Registers the specified instance for debugging
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="displayHint">The display hint.</param>
        /// <param name="mustBeDestroyedWhenPatientIsRegistered">Indicates, that a destroyed message must be sent, when the registered instance is destroyed. Otherwise, if the patient goes out of scope, the removal message might come too late.</param>
        void Register(object instance, string displayHint = "", bool mustBeDestroyedWhenPatientIsRegistered = false);
    }
}
