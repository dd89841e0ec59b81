namespace VelnoLin.Business.Provisioning.RabbitMq
{
    /// <summary>
    /// The permissions of a user on a virtual host; all resources (".*") unless set otherwise.
    /// </summary>
    public class PermissionInfo
    {
        private const string AllResources = ".*";

        public PermissionInfo(User user, Vhost vhost)
        {
            Ensure.ArgumentNotNull(user, nameof(user));
            Ensure.ArgumentNotNull(vhost, nameof(vhost));
            User = user;
            Vhost = vhost;
        }

        public User User { get; }

        public Vhost Vhost { get; }

        public string Configure { get; set; } = AllResources;

        public string Write { get; set; } = AllResources;

        public string Read { get; set; } = AllResources;
    }
}
