/*
 * Checks that each destination folder and both proxy source files exist on disk when this is
 * called.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators;

public static class XgVirtualizationValidation
{
    public static void Assert(this IXgVirtualization request)
    {
        // An empty folder list passes this loop. Each failure message starts with the path that
        // was not found.
        foreach (var destinationFolder in request.DestinationFolders)
        {
            Assertion.IsTrue(Directory.Exists(destinationFolder), destinationFolder + " does not exist.");
        }

        // SidexisProxy
        Assertion.IsTrue(File.Exists(request.SidexisProxyExeSource), request.SidexisProxyExeSource + " does not exist.");
        Assertion.IsTrue(File.Exists(request.SidexisProxyIniSource), request.SidexisProxyIniSource + " does not exist.");
    }
}
