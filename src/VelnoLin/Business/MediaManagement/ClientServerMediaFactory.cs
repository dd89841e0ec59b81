using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using System.Linq.Expressions;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// <inheritdoc cref="IMediaFactory"/>
    /// <para>
    /// This is the general implementation that works on the server and the client side of VelnoLin. It required to work with the local or remote implementation of the <see cref="IMediaManager"/>
    /// </para>
    /// </summary>
    public sealed class ClientServerMediaFactory : IMediaFactory
    {
        private readonly IMediaManager _mediaManager;
        
        
        /// <summary>
        /// The manager is stored as given; a null manager only fails when a model is first created.
        /// </summary>
        public ClientServerMediaFactory(IMediaManager mediaManager) {
            _mediaManager = mediaManager;
        }

        /// <summary>
        /// <inheritdoc cref="IMediaFactory.CreateMediaModel{TMediaModelType}(string)"/>
        /// </summary>
        /// <typeparam name="TMediaModelType"></typeparam>
        /// <param name="descriptorLogicalName"></param>
        /// <returns></returns>
        public TMediaModelType CreateMediaModel<TMediaModelType>(string descriptorLogicalName) where TMediaModelType : class, IMediaBaseModel {
            // Creation is fully delegated, so this factory behaves like whichever local or remote
            // manager it was given.
            return _mediaManager.CreateMediaModel<TMediaModelType>(descriptorLogicalName);
        }
    }
}
