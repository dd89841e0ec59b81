/*
 * Command-line switches for the deploy executable, each mapped to a text flag.
 */
namespace XgNetDeployProvider
{
    public enum XgNetDeployParameter
    {
        Silent,
        Now,
        Auto,
        App
    }
}
