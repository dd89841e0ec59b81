/*
 * Lists the two data source kinds with explicit values starting at one, so the enum's default
 * value zero matches no named member.
 */
namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    public enum DataSourceTypes
    {
        Sidexis = 1,
        DSHub = 2
    }
}
