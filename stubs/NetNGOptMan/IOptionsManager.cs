// A plain stand-in for NetNGOptMan, the COM interop of the SIDEXIS NG options manager (ProgID SIDEXISNG.OptionsManager),
// written from its callers in this tree. It does no COM work: IOptionsManager is not a COM import, so the object made
// from the ProgID cannot be cast to it and the callers fail as they do when the options manager is not registered.
namespace NetNGOptMan
{
    public interface IOptionsManager
    {
        string GetOption(string option, string defaultValue);
    }
}
