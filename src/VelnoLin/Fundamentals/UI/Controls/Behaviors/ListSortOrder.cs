namespace VelnoLin.Fundamentals.UI.Controls.Behaviors
{
    /// <summary>
    /// The direction in which a list is sorted by its sort column.
    /// </summary>
    public enum ListSortOrder
    {
        Ascending,
        Descending
    }
}
