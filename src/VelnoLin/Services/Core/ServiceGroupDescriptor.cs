/*
 * Exposes the base URLs of five named service groups as static properties, each computed once when
 * the type is first initialized from the shared ServiceConfiguration instance. Each one picks the
 * first group whose name equals a fixed key ignoring case, passes the match through IsNotNull and
 * reads its BaseUrl.
 */
using VelnoLin.Services.Core.Configuration;
using System.Linq;
using VelnoLin.Infrastructure.Core.Extension;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Services.Core;
using VelnoLin.Infrastructure.Core.Extension;

public abstract class ServiceGroupDescriptor
{
    /// <summary>
    /// Both sides are lower-cased, so a group named SecuredAppServices matches the key
    /// securedAppServices.
    /// </summary>
    public static string SecuredAppServicesBaseUrl { get; } = ServiceConfiguration.GetInstance().ServiceGroups
        .FirstOrDefault(s => s.Name.ToLower().Equals("securedAppServices".ToLower())).IsNotNull().BaseUrl;

    public static string DataServicesBaseUrl { get; } = ServiceConfiguration.GetInstance().ServiceGroups
        .FirstOrDefault(s => s.Name.ToLower().Equals("dataServices".ToLower())).IsNotNull().BaseUrl;

    public static string AppServicesBaseUrl { get; } = ServiceConfiguration.GetInstance().ServiceGroups
        .FirstOrDefault(s => s.Name.ToLower().Equals("appServices".ToLower())).IsNotNull().BaseUrl;

    public static string SecuredDataServicesBaseUrl { get; } = ServiceConfiguration.GetInstance().ServiceGroups
        .FirstOrDefault(s => s.Name.ToLower().Equals("securedDataServices".ToLower())).IsNotNull().BaseUrl;

    public static string HighSecuredAppServicesBaseUrl { get; } = ServiceConfiguration.GetInstance().ServiceGroups
        .FirstOrDefault(s => s.Name.ToLower().Equals("highSecuredAppServices".ToLower())).IsNotNull().BaseUrl;
}
