using VelnoLin.Tools.Properties;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception that can be thrown if a module with a specific name failed to initialize.
    /// </summary>
    public class FenterixModuleInitializeException : FenterixBaseException
    {
        #region Properties

        /// <summary>
        /// Fields are readonly, so the module name and assembly are fixed at construction and never
        /// change afterwards.
        /// </summary>
        private readonly string _moduleName;
        /// <summary>
        /// Gets the name of the module that raised this exception.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return _moduleName;
            }
        }

        private readonly string _moduleAssembly;
        /// <summary>
        /// Gets the full name of the assembly where the module is located.
        /// </summary>
        public string ModuleAssembly
        {
            get
            {
                return _moduleAssembly;
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixModuleInitializeException(string message) : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with a specified error message and a reference to the inner exception that is the
        /// cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not <see langword="null"/>, the current exception
        /// is raised in a catch block that handles the inner exception.</param>
        public FenterixModuleInitializeException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with a specified module name and error message.
        /// </summary>
        /// <param name="moduleName">The name of the module which threw the exception.</param>
        /// <param name="message">The message that describes the error.</param>
        public FenterixModuleInitializeException(string moduleName, string message) : base(message)
        {
            // The assembly stays null in this overload; callers needing it must use the
            // three-argument constructor.
            _moduleName = moduleName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with a specified module name, assembly and error message.
        /// </summary>
        /// <param name="moduleName">The name of the module which threw the exception.</param>
        /// <param name="moduleAssembly">The full name of the assembly the module is compiled to.</param>
        /// <param name="message">The message that describes the error.</param>
        public FenterixModuleInitializeException(string moduleName, string moduleAssembly, string message) : base(message)
        {
            _moduleName = moduleName;
            _moduleAssembly = moduleAssembly;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with a specified module name, assembly and error message as well as a reference to the
        /// inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="moduleName">The name of the module which threw the exception.</param>
        /// <param name="moduleAssembly">The full name of the assembly the module is compiled to.</param>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not <see langword="null"/>, the current exception
        /// is raised in a catch block that handles the inner exception.</param>
        public FenterixModuleInitializeException(string moduleName, string moduleAssembly, string message, Exception innerException) : base(message, innerException)
        {
            // Unlike the two-argument overload taking a module name, this one also keeps the inner
            // exception.
            _moduleName = moduleName;
            _moduleAssembly = moduleAssembly;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixModuleInitializeException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult"/> is zero (0).</exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixModuleInitializeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The keys must match those written in GetObjectData. Both fields are readonly, so
            // this constructor is the only place they are restored after crossing a process
            // boundary.
            _moduleName = (string)info.GetValue("ModuleName", typeof(string));
            // Reading a missing key throws, so both entries are required even when the assembly
            // name was never set; GetObjectData always writes both, storing null when unset.
            _moduleAssembly = (string)info.GetValue("ModuleAssembly", typeof(string));
        }

        #endregion

        #region Methods

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data must be written so the message, inner exception and stack trace also
            // survive serialization.
            base.GetObjectData(info, context);
            // Null values are written as well, so the matching reads in the serialization
            // constructor always find their key.
            info.AddValue("ModuleName", _moduleName);
            info.AddValue("ModuleAssembly", _moduleAssembly);
        }

        #endregion
    }
}
