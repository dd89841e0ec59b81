namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The kind of change that a CRUD notification reports about its entity.
    /// </summary>
    public enum CrudCategory
    {
        Create,
        Update,
        Modify,
        Delete
    }
}
