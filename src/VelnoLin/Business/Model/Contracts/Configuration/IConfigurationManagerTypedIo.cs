/*
 * Declares a void callback that takes a configuration type identifier string.
 */
namespace VelnoLin.Business.Model.Contracts.Configuration
{
    public delegate void ConfigurationSavedDelegate(string typeIdentifier); 
}
