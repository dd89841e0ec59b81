using System;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
    /// <summary>
    /// The SlidaSerializeContext holds the binary protocol writer and is used in the Serialize process
    /// </summary>
    public class SlidaBinarySerializationContext : ISlidaSerializationContext<byte[]>
    {
        /// <summary>
        /// Wraps the writer that turns tokens into bytes; it cannot be null.
        /// </summary>
        public SlidaBinarySerializationContext(ISlidaProtocolWrapper<byte[]> propocolWrapper)
        {
            if (propocolWrapper == null)
            {
                throw new ArgumentNullException("propocolWrapper");
            }

            PropocolWrapper = propocolWrapper;
        }

        public ISlidaProtocolWrapper<byte[]> PropocolWrapper { get; }
    }
}
