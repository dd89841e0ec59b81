namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The kind of change that a CRUD notification reports about its entity.
    /// </summary>
    public enum CrudCategory
    {
        Create,
        Update,
        /// <summary>The same change as <see cref="Update"/>, under the name that the finding event bridge takes.</summary>
        Modify = Update,
        Delete
    }
}
