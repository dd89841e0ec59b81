/*
 * Holds a management API user's name, password hash and tags, each exposed as a settable property
 * with no validation.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
    /// <summary>
    /// RabbitMQ management API user
    /// </summary>
    public class User
    {
        private string _name;
        private string _passwordHash;
        private List<string> _tags;

        public string Name { get => _name; set => _name = value; }
        public string PasswordHash { get => _passwordHash; set => _passwordHash = value; }
        /// <summary>
        /// Tags stays null until it is assigned.
        /// </summary>
        public List<string> Tags { get => _tags; set => _tags = value; }
    }
}
