/*
 * Lazily creates one shared instance whose settable SiteManager lets callers share one
 * ISiteManager.
 */
using VelnoLin.Business.Model.Contracts;
namespace VelnoLin.Business.SiteManagement.Contracts
{
    public class SiteFactory 
    {
        private static SiteFactory _instance;
        private SiteFactory()
        {

        }
        /// <summary>
        /// Stays null until some caller assigns it.
        /// </summary>
        public ISiteManager SiteManager { get; set; }

        public static SiteFactory GetInstance()
        {
            return _instance ?? (_instance = new SiteFactory());
        }
    }
}
