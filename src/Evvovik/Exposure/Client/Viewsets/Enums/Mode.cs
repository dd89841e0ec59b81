namespace Evvovik.Exposure.Client.Viewsets.Enums
{
    /// <summary>
    /// Screen the viewset template editor shows: the template list, a template being edited, or a
    /// new template being created.
    /// </summary>
    public enum Mode
    {
        Administration,
        Edit,
        Creation
    }
}
