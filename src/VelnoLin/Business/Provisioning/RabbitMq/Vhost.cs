/*
 * A plain data holder for a RabbitMQ virtual host: its name and a tracing flag, both settable
 * without checks.
 */
using System.CodeDom.Compiler;

namespace VelnoLin.Business.Provisioning.RabbitMq {
    /// <remarks/>
    public class Vhost {
        
        private string nameField;
        
        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        private bool tracingField;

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
        public bool Tracing {
            get {
                return this.tracingField;
            }
            set {
                this.tracingField = value;
            }
        }
    }
}
