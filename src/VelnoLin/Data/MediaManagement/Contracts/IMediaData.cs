/*
 * Disposable pairing of a media content stream with its file extension.
 */
using System;
using System.IO;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public interface IMediaData : IDisposable
    {
        Stream Data { get; }
        string Extension { get; }
    }
}
