using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Represents a confirm message object that is published by the <see cref="ConfirmMessageEvent"/>.
    /// </summary>
    [System.Serializable]
    public class ConfirmMessage
    {
        /// <summary>
        /// Copied to a list at construction, so later changes to the caller's sequence are not
        /// seen.
        /// </summary>
        private readonly IList<string> _messages;
        private readonly string _caption;
        private readonly bool _needsUnlockedUi;


        /// <summary>
        /// Create a new instance of the <see cref="ConfirmMessage"/> class.
        /// </summary>
        /// <param name="message">The message that will be displayed</param>
        /// <param name="caption">The caption of the displayed message</param>
        /// <param name="needsUnlockedUi">Indicates a blocking UI would cause the automation to stuck.</param>
        public ConfirmMessage(string message, string caption = null, bool needsUnlockedUi = false)
            : this(message.AsArray(), caption, needsUnlockedUi)
        {
        }

        /// <summary>
        /// Create a new instance of the <see cref="ConfirmMessage"/> class.
        /// </summary>
        /// <param name="messages">The messages that will be displayed</param>
        /// <param name="caption">The caption of the displayed message</param>
        /// <param name="needsUnlockedUi">Indicates a blocking UI would cause the automation to stuck.</param>
        public ConfirmMessage(IEnumerable<string> messages, string caption = null, bool needsUnlockedUi = false)
        {
            // A null caption is kept as null, which is the documented default.
            _caption = caption;
            // A null messages sequence throws ArgumentNullException here.
            _messages = messages.ToList();
            _needsUnlockedUi = needsUnlockedUi;
        }

        /// <summary>
        /// Gets the messages that should be displayed.
        /// </summary>
        public IEnumerable<string> Messages => _messages;

        /// <summary>
        /// Gets the caption of the displayed message.
        /// Default value is <c>null</c>.
        /// </summary>
        public string Caption => _caption;

        /// <summary>
        /// Returns if the UI needs to be unlocked to de able to select a different button
        /// </summary>
        public bool NeedsUnlockedUi
        {
            get { return _needsUnlockedUi; }
        }
    }
}
