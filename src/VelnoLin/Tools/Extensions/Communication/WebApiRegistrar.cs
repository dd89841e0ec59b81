/*
 * Records Web API controller types and per-type DTO metadata for later use. Controller types are
 * checked to derive from ApiController and appended in order, duplicates included. DTO metadata is
 * created on the first request for a type and reused afterwards, so the first call for a type
 * fixes its settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace VelnoLin.Tools.Extensions.Communication
{
    public class WebApiRegistrar : IWebApiRegistrar, IWebApiMetadata
    {
        private readonly Dictionary<Type, DtoMetadataConfiguration> _dtoMetadata;
        private readonly List<ControllerInfo> _webApiServiceHostInfos;

        /// <summary>
        /// Returns a copy, so callers enumerating it are unaffected by later registrations.
        /// </summary>
        public IEnumerable<ControllerInfo> WebApiServiceHostInfos => _webApiServiceHostInfos.ToList();

        public void RegisterWebApiHost<T>() where T : ApiController
        {
            RegisterWebApiHost(typeof(T));
        }

        public void RegisterWebApiHost(Type controllerType)
        {
            // IsSubclassOf is false for ApiController itself, so registering the base class also
            // throws.
            if (!controllerType.IsSubclassOf(typeof(ApiController)))
            {
                throw new Exception("WebApi controller must derive from ApiController.");
            }

            _webApiServiceHostInfos.Add(new ControllerInfo(controllerType));
        }

        public DtoMetadataConfiguration AddDtoMetadata(Type dtoType,
            DeserializationBehavior deserializationBehavior = DeserializationBehavior.Default,
            bool includeTypeNamesInSerialization = false)
        {
            DtoMetadataConfiguration dtoMetadataConfiguration;
            // An existing entry is returned unchanged, and the behavior and type-name arguments of
            // later calls are ignored.
            if (_dtoMetadata.ContainsKey(dtoType))
            {
                dtoMetadataConfiguration = _dtoMetadata[dtoType];
            }
            else
            {
                dtoMetadataConfiguration = new DtoMetadataConfiguration(deserializationBehavior, includeTypeNamesInSerialization);
                _dtoMetadata.Add(dtoType, dtoMetadataConfiguration);
            }

            return dtoMetadataConfiguration;
        }

        public DtoMetadataConfiguration GetMetadataFor(Type dtoType)
        {
            if (_dtoMetadata.TryGetValue(dtoType, out var config))
            {
                return config;
            }

            // An unknown type gets default settings: default deserialization and no type names in
            // serialization.
            return AddDtoMetadata(dtoType);
        }

        public WebApiRegistrar()
        {
            _dtoMetadata = new Dictionary<Type, DtoMetadataConfiguration>();
            _webApiServiceHostInfos = new List<ControllerInfo>();
        }
    }
}
