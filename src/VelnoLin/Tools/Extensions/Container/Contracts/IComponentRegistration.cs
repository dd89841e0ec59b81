/*
 * Every method returns an IComponentRegistration, so lifetime and role settings can be chained
 * onto one registration in a fluent expression.
 */
namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    public interface IComponentRegistration
    {
        IComponentRegistration Singleton();
        IComponentRegistration PerRequest();
        IComponentRegistration Scoped();
        IComponentRegistration SetRole<T>();
        IComponentRegistration AddToRoles<T>();
        IComponentRegistration AddToRoles<T>(string collectionKey);
    }
}
