using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
    /// <summary>
    /// A user to create through the management API: name, password (plain or already hashed) and tags.
    /// </summary>
    public class UserInfo
    {
        private readonly List<string> _tags = new List<string>();

        public UserInfo(string name, string password, bool hashed)
        {
            Ensure.ArgumentNotNull(name, nameof(name));
            Ensure.ArgumentNotNull(password, nameof(password));
            Name = name;
            Password = password;
            Hashed = hashed;
        }

        public string Name { get; }

        public string Password { get; }

        public bool Hashed { get; }

        public IReadOnlyList<string> Tags => _tags;

        public UserInfo AddTag(string tag)
        {
            Ensure.ArgumentNotNull(tag, nameof(tag));
            if (!_tags.Contains(tag))
            {
                _tags.Add(tag);
            }

            return this;
        }

        /// <summary>
        /// The body of the PUT on users/{name}; the tags as the comma-separated list that every API version reads.
        /// </summary>
        internal object ToBody()
        {
            var tags = string.Join(",", _tags);
            return Hashed ? (object)new { password_hash = Password, tags } : new { password = Password, tags };
        }
    }
}
