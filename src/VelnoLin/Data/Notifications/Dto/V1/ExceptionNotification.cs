namespace VelnoLin.Data.Notifications.Dto.V1
{
    /// <summary>
    /// Tells the clients of a failure on the server, to be shown to the user.
    /// </summary>
    public class ExceptionNotification
    {
        public enum ExceptionTypes
        {
            Normal,
            Critical
        }

        public ExceptionTypes Type { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string DetailsTitle { get; set; }

        public string DetailsMessage { get; set; }
    }
}
