/*
 * Exposes one read-write IChunkService property on implementing types.
 */
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    public interface ISerializableStreamInternal
    {
        IChunkService ChunkService { get; set; }
    }
}
