using System.Diagnostics;
using System.Runtime.Serialization;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Hint with a category and a message.
    /// </summary>
    [DataContract]
    public struct Hint
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        [DebuggerStepThrough]
        public Hint(HintCategory category, string message)
            : this()
        {
            // The chained this() is needed so the struct is fully assigned before its
            // auto-properties are set.
            Category = category;
            // Null is stored as given, and default(Hint) also has a null message.
            Message = message;
        }

        /// <summary>
        /// Constructor of an informational hint (category Info), as AppendInfo adds them.
        /// </summary>
        [DebuggerStepThrough]
        public Hint(string message)
            : this(HintCategory.Info, message)
        {
        }

        /// <summary>
        /// Hint category.
        /// </summary>
        [DataMember]
        public HintCategory Category
        {
            get; private set;
        }

        /// <summary>
        /// Hint message.
        /// </summary>
        [DataMember]
        public string Message
        {
            get; private set;
        }
    }
}
