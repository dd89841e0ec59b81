using System.Text;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Wraps a hash with attributes.
    /// </summary>
    public class HashBag
    {
        /// <summary>
        /// The hash
        /// </summary>
        private byte[] _hash;

        /// <summary>
        /// Initializes a new instance of the <see cref="HashBag"/> class.
        /// </summary>
        public HashBag()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HashBag"/> class.
        /// </summary>
        /// <param name="hash">The hash.</param>
        public HashBag(string hash)
        {
            // The string is stored as UTF-8 bytes, so ToString reproduces it exactly. A null
            // string throws ArgumentNullException.
            Hash = Encoding.UTF8.GetBytes(hash);
        }

        /// <summary>
        /// Gets or sets the hash.
        /// </summary>
        /// <value>
        /// The hash.
        /// </value>
        public byte[] Hash
        {
            // The array is exposed by reference, so callers can change the stored bytes.
            get => _hash;
            set => _hash = value;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // After the parameterless constructor, Hash is null until it is set, and GetString
            // then throws ArgumentNullException.
            return Encoding.UTF8.GetString(Hash);
        }
    }
}
