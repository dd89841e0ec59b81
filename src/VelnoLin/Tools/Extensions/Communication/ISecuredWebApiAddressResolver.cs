/*
 * Contract that derives a base address string from an incoming HTTP request.
 */
using System.Net.Http;

namespace VelnoLin.Tools.Extensions.Communication
{
    public interface ISecuredWebApiAddressResolver
    {
        string GetSecuredBaseAddress(HttpRequestMessage request);
    }
}
