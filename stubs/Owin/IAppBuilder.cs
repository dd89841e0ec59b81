// A stand-in for the Owin package's IAppBuilder (the package is not served). The code only takes it as the
// parameter of its OWIN start-up methods (IFenterixBootstrapper.Configure, IFenterixServerBootstrapperConfiguration
// .Configure), whose bodies add nothing to the pipeline and call no member of it; nothing in the code starts an
// OWIN host. So this is the type alone: no pipeline, no middleware.
namespace Owin
{
    public interface IAppBuilder
    {
    }
}
