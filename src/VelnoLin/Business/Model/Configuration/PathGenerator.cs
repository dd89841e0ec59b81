using System;
using System.Diagnostics;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;

using Assert = VelnoLin.Infrastructure.Core.Assertions.Assertion;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Generates paths for configuration files using path format:
    /// Configuration\{Global|StationSpecific\{machine name}|UserSpecific\{user guid}}\{file name}.
    /// 
    /// The logger is used in certain exceptional cases for logging warning style messages.
    /// </summary>
    public class PathGenerator
    {
        private readonly ILogger _logger;

        public PathGenerator(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public string GetGlobalPath<T>() where T : class, IVersionableConfiguration, new()
        {
            // This is the global file so the path contains the root global xml element.
            return @"Configuration\Global\" + GetFileName<T>();
        }


        public string GetGlobalPath(string typeIdentifier)
        {
            // This is the global file so the path contains the root global xml element.
            return @"Configuration\Global\" + GetFileName(typeIdentifier);
        }


        public string GetStationSpecificPath(string typeIdentifier)
        {
            // Uses the current machine name, so each workstation reads and writes its own folder.
            return string.Format(
                @"Configuration\StationSpecific\{0}\{1}",
                Environment.MachineName,
                GetFileName(typeIdentifier));
        }


        /// <summary>
        /// The folder is the user's Guid, so renaming the user keeps the same path.
        /// </summary>
        public string GetUserSpecificPath(IUserModel user, string typeIdentifier)
        {
            Assert.NotNull(user, () => user);

            return string.Format(
                @"Configuration\UserSpecific\{0}\{1}",
                user.Guid,
                GetFileName(typeIdentifier));
        }


        /// <exception cref="InvalidProgramException">
        /// The type has "Strong Name" i.e. ConfigurationSpecifierAttribute, and the string supplied to the 
        /// constructor does not match the type name.  Typically this means the type name was changed without
        /// updating the string identifier in the constructor.
        /// 
        /// Don not try to log an error to the ErrorService to notify the user.  The ErrorService in turn uses
        /// configuration files to determine how to display the error.  The call to load such configuration will 
        /// have to get the path, which is us, and throws the code exception.  This leads to recursion.
        /// 
        /// An exception is used for this, instead of simply returning null, because it is not an error
        /// the user who is running the program has any control over.  By choosing an exception (and not
        /// returning some type of default(T) value) the programming error will be seen by all developers
        /// during testing.</exception>
        private string GetFileName<T>() where T: class, IVersionableConfiguration, new()
        {
            var typeName             = typeof(T).Name;
            // Requires a public parameterless constructor; the instance is created only to read
            // its identifier.
            var typeIdentifier       = new T().TypeIdentifier;

            // A mismatch means the identifier was not updated after a rename. Only a warning is
            // logged, and the identifier still names the file, so the file keeps its old name.
            if (typeName != typeIdentifier)
            {
                _logger.Warn("The type identifier string for versioning '" + typeIdentifier + "' does not match the type name '" + typeName + "'.");
                
                // Stops only when a debugger is attached; otherwise execution continues.
                if (Debugger.IsAttached) Debugger.Break();
            }

            return GetFileName(typeIdentifier);
        }


        private static string GetFileName(object typeIdentifier)
        {
            // Anything that is not a non-empty string fails here, so the casts below never see
            // null.
            Assert.IsTrue(!string.IsNullOrEmpty(typeIdentifier as string));

            // A trailing dot or backslash would yield names such as "X..xml" or "X\.xml".
            Assert.IsTrue(!((string)typeIdentifier).EndsWith("."));

            Assert.IsTrue(!((string)typeIdentifier).EndsWith(@"\"));

            // For example "Layout" becomes "Layout.xml".
            return typeIdentifier + ".xml";
        }
    }
}
