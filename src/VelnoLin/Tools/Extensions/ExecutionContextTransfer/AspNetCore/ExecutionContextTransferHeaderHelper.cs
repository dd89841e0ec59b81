/*
 * Carries execution context values across ASP.NET Core HTTP hops in one Base64 header. The sender
 * captures the shared transfer manager's values into an outgoing HttpRequestMessage. The receiver
 * swaps them in for the request and returns a handle whose disposal restores the earlier values.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using VelnoLin.Tools;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer.AspNetCore;

public abstract class ExecutionContextTransferHeaderHelper
{
    private const string HeaderName = "Execution-Context";

    public static bool AddTransferHeader(HttpRequestMessage request)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));

        var transferManager = (IExecutionContextTransferManager)ExecutionContextTransferManager.Instance;

        // Perform common execution context assignment cycle
        var data = transferManager.CaptureValues();
        // A null or empty capture adds no header and returns false; for example, bytes {1,2,3}
        // would be sent as the header value AQID.
        if (data is not null && data.Any())
        {
            request.Headers.Add(HeaderName, Convert.ToBase64String(data));
            return true;
        }

        return false;
    }

    public static IDisposable ApplyTransferHeader(HttpRequest request)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));

        var transferManager = (IExecutionContextTransferManager)ExecutionContextTransferManager.Instance;

        // Perform common execution context assignment cycle
        var oldData = transferManager.CaptureValues();
        // Clearing before assigning means a request without the header runs with no values instead
        // of keeping the receiver's own.
        transferManager.ClearValues();

        if (request.Headers.TryGetValue(HeaderName, out var data))
        {
            // De-serializer the local-storage data from the optional message header
            var executionContexts = Convert.FromBase64String(data);

            transferManager.AssignValues(executionContexts);
        }

        return new DisposableHandle(() =>
        {
            transferManager.ClearValues();
            transferManager.AssignValues(oldData);
        });
    }
}
