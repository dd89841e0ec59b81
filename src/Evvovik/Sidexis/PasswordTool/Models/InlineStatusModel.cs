/*
 * Holds a message and an InlineStatusType, set once in the constructor and read through get-only
 * properties; nothing checks them, so message may be null.
 */
using Evvovik.Galdedor.PasswordTool.Models;

namespace Evvovik.Sidexis.PasswordTool.Models
{
    public class InlineStatusModel
    {
        private readonly string _message;
        private readonly InlineStatusType _type;

        public InlineStatusModel(string message, InlineStatusType type)
        {
            _message = message;
            _type = type;
        }

        public string Message
        {
            get { return _message; }
        }

        public InlineStatusType Type
        {
            get { return _type; }
        }
    }
}
