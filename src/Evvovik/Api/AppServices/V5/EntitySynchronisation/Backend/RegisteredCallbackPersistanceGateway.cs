/*
 * Stores each RegisteredCallback as its own XML file in an EntitySynchronisation folder under the
 * media share's UNC path, and the constructor creates the folder if it is missing. The file name
 * is the prefix plus the MD5 hex of the callback's Guid, so persisting the same Guid again
 * overwrites its file, and removal finds the file directly. LoadAll reads every matching file
 * back. Every file operation runs under _persistenceLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.JsonConverters;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    using Environment = System.Environment;

    public class RegisteredCallbackPersistanceGateway
    {
        private const string RegisteredCallbackFilePrefix = "V5_callback_";
        private const string RegisteredCallbackWildcardFileName = RegisteredCallbackFilePrefix + "*.xml";

        private object _persistenceLock = "MyLock";
        private XmlSerializer _serializer;
        private string _persistencePath;
        private ILogger _logger;

        public RegisteredCallbackPersistanceGateway(IMediaShare mediaShare, ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _serializer = new XmlSerializer(typeof(RegisteredCallback));
            _persistencePath = Path.Combine(mediaShare.UncPath, "EntitySynchronisation");

            lock (_persistenceLock)
            {
                if (!Directory.Exists(_persistencePath))
                {
                    Directory.CreateDirectory(_persistencePath);
                }
            }
        }

        /// <summary>
        /// File.Create truncates an existing file, so the file holds only the latest serialized
        /// state.
        /// </summary>
        public void PersistRegisteredCallback(RegisteredCallback registeredCallback)
        {
            lock (_persistenceLock)
            {
                using (var fs = File.Create(GetRegisteredCallbackPersistencePath(registeredCallback)))
                {
                    _serializer.Serialize(fs, registeredCallback);
                }
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file does not exist, so removing a callback that was
        /// never persisted raises no error.
        /// </summary>
        public void RemoveSynchronisation(RegisteredCallback registeredCallback)
        {
            lock (_persistenceLock)
            {
                File.Delete(GetRegisteredCallbackPersistencePath(registeredCallback));
            }
        }

        private string GetRegisteredCallbackPersistencePath(RegisteredCallback registeredCallback)
        {
            return Path.Combine(_persistencePath, RegisteredCallbackFilePrefix + GetUidHash(registeredCallback.Guid) + ".xml");
        }

        /// <summary>
        /// EnumerateFiles is lazy, so ToList runs inside the lock to make sure every file is read
        /// while the lock is held. An exception from any one file propagates, and then no list is
        /// returned.
        /// </summary>
        public IList<RegisteredCallback> LoadAll()
        {
            lock (_persistenceLock)
            {
                return Directory.EnumerateFiles(_persistencePath, RegisteredCallbackWildcardFileName)
                    .Select(Deserialize)
                    .ToList();
            }
        }

        /// <summary>
        /// Takes the lock again even when called from LoadAll, and this nesting does not block
        /// because a C# lock is reentrant for the same thread.
        /// </summary>
        private RegisteredCallback Deserialize(string fileName)
        {
            RegisteredCallback registeredCallback;

            lock (_persistenceLock)
            {
                using (var reader = File.OpenRead(fileName))
                {
                    registeredCallback = (RegisteredCallback) _serializer.Deserialize(reader);
                }
            }

            // Logs each loaded callback as indented JSON at Info level.
            _logger.Info($"Deserialized registered callback {Environment.NewLine}{registeredCallback?.ToJsonString(true)}");

            return registeredCallback;
        }

        /// <summary>
        /// Hashes the Guid's default string form as UTF-8 and writes each of the 16 hash bytes as
        /// two lowercase hex digits, giving a 32-character name part.
        /// </summary>
        private static string GetUidHash(Guid guid)
        {
            var md5 = MD5.Create();

            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(guid.ToString()));

            return hash.Aggregate(string.Empty, (curr, next) => curr + next.ToString("x2"));
        }
    }
}
