/*
 * Puts the data services into the container in one of two ways. RegisterDataServices registers the
 * local implementations, and RegisterDataServicesControllers exposes their Web API controller
 * assemblies through the registrar. RegisterDataServicesClients instead binds the same interfaces
 * to HTTP clients that call a host at the configured base URL. RegisterDataServicesTypes registers
 * the serializer that the client registration resolves, so it has to run first. All clients share
 * one base address and one serializer instance, and every method returns the container so calls
 * can be chained.
 */
#region using

using System;
using System.Net.Http;
using System.Reflection;
using ProtoBuf.Meta;
using VelnoLin.Common.Protobuf;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.ChunkManagement.WebApi;
using VelnoLin.Data.Environment;
using VelnoLin.Data.Environment.Client;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Data.Environment.WebApi;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.MediaManagement.WebApi;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.PatientManagement.WebApi;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Data.UserManagement.WebApi;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf;

#endregion

namespace VelnoLin.Common.Registration.Extensions
{
    /// Extensions
    public static class DataServicesContainerExtensions
    {
        /// Registers the Data Services to the container
        public static IFenterixContainer RegisterDataServices(
            this IFenterixContainer container)
        {
            // Register DataService Access Handler
            container.RegisterSingletonInstance<IUserDataService, UserDataService>();
            container.RegisterSingletonInstance<IRoleDataService, RoleDataService>();
            container.RegisterSingletonInstance<IChunkService, ChunkService>();
            // These two use Register rather than RegisterSingletonInstance, so their lifetime is
            // whatever Register gives, not the singleton lifetime of the services around them.
            container.Register<IMediaBaseDataService, MediaBaseDataService>();
            container.Register<IMediaStorageDataService, MediaStorageDataService>();
            container.RegisterSingletonInstance<IMediaSummaryDataService, MediaSummaryDataService>();
            container.RegisterSingletonInstance<IEnvironmentInformationService, EnvironmentInformationService>();
            container.RegisterSingletonInstance<IPatientStorageService, PatientStorageService>();
            container.RegisterSingletonInstance<IPatientCompactDataService, PatientCompactDataService>();

            // The same container is returned so this call can be chained with the other
            // registration methods.
            return container;
        }

        /// Registers the Databases services clients to the container
        public static IFenterixContainer RegisterDataServicesClients(
            this IFenterixContainer container)
        {
            // Register REST Client
            var dataServicesBaseAddress = new Uri(GetBaseUrl());
            // Resolved once and passed to every client below, so RegisterDataServicesTypes (or
            // another ISerializer registration) must already have run.
            var serializer = container.Resolve<ISerializer>();

            // Each client is registered under the same interface as its local counterpart, so
            // consumers resolve the interface without knowing whether the service runs in-process
            // or remotely.
            RegisterDataServiceClient<IUserDataService, UserDataServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IRoleDataService, RoleDataServiceClient>(container, dataServicesBaseAddress, serializer);

            RegisterDataServiceClient<IMediaBaseDataService, MediaBaseDataServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IMediaStorageDataService, MediaStorageDataServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IMediaSummaryDataService, MediaSummaryDataServiceClient>(container, dataServicesBaseAddress, serializer);
            // Only the client side registers IMoveMediaDataService; RegisterDataServices has no
            // local implementation for it.
            RegisterDataServiceClient<IMoveMediaDataService, MoveMediaDataServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IEnvironmentInformationService, EnvironmentInformationServiceClient>(container, dataServicesBaseAddress, serializer);

            RegisterDataServiceClient<IPatientStorageService, PatientStorageServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IPatientCompactDataService, PatientCompactDataServiceClient>(container, dataServicesBaseAddress, serializer);
            RegisterDataServiceClient<IChunkService, ChunkServiceClient>(container, dataServicesBaseAddress, serializer);
            return container;
        }

        /// Registers the Databases services controllers to the container
        public static IFenterixContainer RegisterDataServicesControllers(
            this IFenterixContainer container)
        {
            // The registrar has to be in the container before this runs; each call below passes
            // the assembly that holds the given controller type, not the type itself.
            var dataServicesRegistrar = container.Resolve<IDataServicesRegistrar>();
            dataServicesRegistrar.RegisterApplicationPart(typeof(ChunkServiceController).Assembly);
            dataServicesRegistrar.RegisterApplicationPart(typeof(PatientCompactDataServiceController).Assembly);

            dataServicesRegistrar.RegisterApplicationPart(typeof(MediaBaseDataServiceController).Assembly);
            dataServicesRegistrar.RegisterApplicationPart(typeof(EnvironmentInformationServiceController).Assembly);
            dataServicesRegistrar.RegisterApplicationPart(typeof(RoleDataServiceController).Assembly);
            return container;
        }

        /// Registers the DataServices types to the container
        public static IFenterixContainer RegisterDataServicesTypes(this IFenterixContainer container)
        {
            // This singleton is the instance that RegisterDataServicesClients resolves and hands
            // to every HTTP client.
            container.RegisterSingletonInstance<ISerializer, ProtobufSerializer>();
            // The model of the provider: a runtime model, unless a program registered its own before.
            if (!container.IsTypeRegistered<TypeModel>())
            {
                // RuntimeTypeModel.Create() builds a new, separate model rather than using
                // protobuf-net's shared default model.
                container.RegisterSingletonInstance<TypeModel>(RuntimeTypeModel.Create());
            }
            container.RegisterSingletonInstance<IProtobufTypeModelProvider, ProtobufTypeModelProvider>();
            container.RegisterSingletonInstance<IMediaStorageInfoFactory, MediaStorageInfoFactory>();
            return container;
        }

        /// gets the url for the consumer service
        public static string GetBaseUrl()
        {
            var consumerConfig = ServiceConsumerConfiguration.GetInstance();
            return $"{consumerConfig.SecuredDataServicesHttpTransport}://{consumerConfig.Server}:{consumerConfig.SecuredDataServicesPort}/{consumerConfig.UrlRoot}/";
        }

        /// Registers the Data Service client to the container.
        public static IFenterixContainer RegisterDataServiceClient<TClientInterface, TClientImplementation>(
            this IFenterixContainer container,
            Uri dataServicesBaseAddress,
            ISerializer serializer)
            where TClientImplementation : class, TClientInterface
        {
            // The lambdas capture the caller's base address and serializer, so every client
            // registered with the same arguments shares those two objects.
            return container.RegisterHttpClient<TClientInterface, TClientImplementation>(clientConfiguration =>
                {
                    clientConfiguration.Serializer = serializer;
                    clientConfiguration.ConfigureHttpClient(
                        httpClient =>
                            {
                                // Request paths used by the client implementation are resolved
                                // against this address.
                                httpClient.BaseAddress = dataServicesBaseAddress;
                                // Asks the server to answer in the serializer's own content type,
                                // so responses come back in the format the client can read.
                                httpClient.DefaultRequestHeaders.Add("Accept", serializer.ContentType);
                            });
                });
        }
    }
}
