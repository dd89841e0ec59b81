using System;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
    /// <summary>
    /// The SlidaDeSerializeContext holds the binary protocol reader and is used in the DeSerialize process
    /// </summary>
    public class SlidaBinaryDeSerializationContext : ISlidaDeSerializationContext<byte[]>
    {
        /// <summary>
        /// Wraps the unwrapper that turns raw bytes back into tokens; it cannot be null.
        /// </summary>
        public SlidaBinaryDeSerializationContext(ISlidaProtocolUnWrapper<byte[]> proptocolUnWrapper)
        {
            if (proptocolUnWrapper == null)
            {
                throw new ArgumentNullException("proptocolUnWrapper");
            }

            ProptocolUnWrapper = proptocolUnWrapper;
        }

        public ISlidaProtocolUnWrapper<byte[]> ProptocolUnWrapper { get; private set; }
    }
}
