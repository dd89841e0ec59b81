namespace VelnoLin.Business.Provisioning.StateData
{
    /// <summary>
    /// Handles returning an implementation of IStateData in cases where something fails.
    /// </summary>
    public abstract class UnknownStateData
    {
        /// <summary>
        /// One shared instance is created once and handed out by Instance, so every failed
        /// provisioning result refers to the same object.
        /// </summary>
        private static InternalUnknownStateData _instance = new InternalUnknownStateData();
        /// <summary>
        /// Instance of IStateData that represents an state that failed at attempting provisioning or un-provisioning.
        /// </summary>
        public static IStateData Instance => _instance;
    }
    /// <summary>
    /// Internal, so outside code can reach this state only through UnknownStateData.Instance and
    /// cannot make new ones.
    /// </summary>
    internal class InternalUnknownStateData: IStateData
    {
    }
}
