namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Specifies a container type for information about the global order of media workspace instances.
    /// </summary>
    internal class OrderInfo
    {
        /// <summary>
        /// The logical type
        /// </summary>
        private string _logicalType;
        /// <summary>
        /// The index
        /// </summary>
        private int _index;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderInfo"/> class.
        /// </summary>
        /// <param name="logicalType">The logical type.</param>
        /// <param name="index">The index.</param>
        public OrderInfo(string logicalType, int index)
        {
            // The setters are private, so an instance never changes after construction.
            LogicalType = logicalType;
            // This is the global sequence number of the workspace instance, not a position within
            // its logical type.
            Index = index;
        }
        /// <summary>
        /// Gets or sets the logical type.
        /// </summary>
        /// <value>
        /// The logical type.
        /// </value>
        public string LogicalType { get => _logicalType; private set => _logicalType = value; }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The global sequence number.
        /// </value>
        public int Index { get => _index; private set => _index = value; }
    }
}
