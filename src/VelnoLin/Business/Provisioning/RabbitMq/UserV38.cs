/*
 * A plain data holder for a RabbitMQ user: a name, a password hash and tags, each a string that is
 * settable without checks and null until set. The class is internal, so only code in this assembly
 * can use it.
 */
using System.CodeDom.Compiler;

namespace VelnoLin.Business.Provisioning.RabbitMq {
    /// <remarks/>
    internal class UserV38 {
        
        private string nameField;
        
        /// <summary>
        /// Stores whatever hash is given; nothing here computes or checks it.
        /// </summary>
        private string passwordHashField;
        
        private string tagsField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string PasswordHash {
            get {
                return this.passwordHashField;
            }
            set {
                this.passwordHashField = value;
            }
        }
        
        /// <remarks/>
        public string Tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
    }
}
