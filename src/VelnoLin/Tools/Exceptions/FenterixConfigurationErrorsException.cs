using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when an error is found in a configuration.
    /// </summary>
    public class FenterixConfigurationErrorsException : FenterixBaseException
    {
        /// <summary>
        /// Stays null when one of the overloads without a file name is used; it is serialized even
        /// when null.
        /// </summary>
        private string _configurationFileName;

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixConfigurationErrorsException(string message) : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixConfigurationErrorsException(string configurationFileName, string message) : base(message)
        {
            // Only these two overloads set the file; the other two leave it null.
            _configurationFileName = configurationFileName;
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixConfigurationErrorsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixConfigurationErrorsException(string configurationFileName, string message, Exception innerException) : base(message, innerException)
        {
            _configurationFileName = configurationFileName;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixConfigurationErrorsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Must read under the same key that GetObjectData writes. Renaming either key breaks
            // deserialization of stored exceptions, because GetValue throws when the key is not
            // present.
            _configurationFileName = (string)info.GetValue("ConfigurationFileName", typeof(string));
        }

        /// <summary>
        /// File path which contains the invalid configuration.
        /// </summary>
        public string ConfigurationFileName
        {
            get
            {
                return _configurationFileName ;
            }
            // The value is mutable after construction, and whatever it holds at serialization time
            // is what gets stored.
            set
            {
                _configurationFileName = value;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Runs after the base call so that the base fields are written first. The key
            // "ConfigurationFileName" must match the one read in the deserialization constructor.
            info.AddValue("ConfigurationFileName", _configurationFileName);
        }
    }
}
