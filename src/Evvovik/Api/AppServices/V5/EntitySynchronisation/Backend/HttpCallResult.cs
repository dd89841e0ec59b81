using System.Collections.Generic;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    /// <summary>
    /// The outcome of one call to a registered callback URL, with the reasons it failed.
    /// </summary>
    internal class HttpCallResult
    {
        public bool Succeeded { get; set; }

        public FailReasonList FailReasons { get; } = new FailReasonList();

        internal class FailReasonList : List<string>
        {
            public void Append(string reason)
            {
                Add(reason);
            }
        }
    }
}
