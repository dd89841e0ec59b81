/*
 * Converts a response carrying a boolean result into a plain response.
 */
namespace VelnoLin.Business.Provisioning.Extensions;

using System.Linq;

using VelnoLin.Services.Core;

[JetBrains.Annotations.PublicAPI]
public static class ResponseBoolExtensions
{
    public static Response ToResponse(this Response<bool> response)
    {
        // Success needs both the call and its result, so a succeeded response whose Result is
        // false becomes failed. The error descriptor and the hints are carried over unchanged.
        var result = new Response
                     {
                         Succeeded       = response.Succeeded && response.Result,
                         ErrorDescriptor = response.ErrorDescriptor
                     };

        result.Hints.AddRange(response.Hints.Select(x => x));

        return result;
    }
}
