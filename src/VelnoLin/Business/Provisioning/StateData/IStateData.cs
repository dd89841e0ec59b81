namespace VelnoLin.Business.Provisioning.StateData
{
    /// <summary>
    /// Marks the state data that wizard steps make available to each other and to their transition steps.
    /// </summary>
    public interface IStateData
    {
    }
}
