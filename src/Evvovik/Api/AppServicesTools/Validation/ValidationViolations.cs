using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServicesTools.Validation
{
    /// <summary>
    /// What <see cref="Validator{T}.Validate"/> found.
    /// </summary>
    public class ValidationViolations
    {
        private readonly IList<string> _violations;

        internal ValidationViolations(IList<string> violations)
        {
            _violations = violations;
        }

        /// <summary>
        /// A request that breaks a rule is answered 400 with every violation in the message.
        /// </summary>
        public void ThrowHttpExceptionIfViolated()
        {
            if (_violations.Count > 0)
            {
                throw new HttpResponseException(HttpExtensions.ErrorResponse(HttpStatusCode.BadRequest, "Violations: " + string.Join(" ", _violations)));
            }
        }
    }
}
