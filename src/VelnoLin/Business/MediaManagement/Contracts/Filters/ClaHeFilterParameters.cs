/*
 * Parameterless filter handle whose Name is the CLAHE filter name constant.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public class ClaHeFilterParameters : IFilterHandle
    {
        public string Name
        {
            get { return FilterConstants.NameClaheFilter; }
        }
    }
}
