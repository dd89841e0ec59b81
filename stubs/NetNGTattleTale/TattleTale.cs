// A plain stand-in for NetNGTattleTale, the COM interop of the SIDEXIS NG TattleTale text server (ProgID
// SIDEXISNG.TattleTaleServer), written from its one caller in this tree. It does no COM work: the interfaces are not
// COM imports, so the server object cannot be cast to them and the caller fails as it does when the server cannot be
// created.
namespace NetNGTattleTale
{
    public interface ITattleTaleServer
    {
        int Login(string applicationId, ref object tattleTale, ref int cookie);

        int Logout(int cookie);
    }

    public interface ITattleTale
    {
        string ApplicationID { get; }

        int Initialize();

        int Uninitialize();

        int SetDatapath(string dataPath);

        string GetDatapath();

        int Say(int resourceId, int categoryId, int cultureId, ref string text);
    }
}
