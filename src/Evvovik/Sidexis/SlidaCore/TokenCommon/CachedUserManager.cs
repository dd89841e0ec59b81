/*
 * Wraps a user manager with a lazily filled in-memory list of all users. Every save drops that
 * list, so the next GetAllUsers call reloads it from the manager.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class CachedUserManager
    {
        private readonly IUserManager _userManager;
        private IList<IUserModel> _userCache;

        public CachedUserManager(IUserManager userManager)
        {
            _userManager = userManager;
        }

        public IEnumerable<IUserModel> GetAllUsers()
        {
            // ToList materialises the result, so later calls reuse the stored list instead of
            // querying again.
            return _userCache ?? (_userCache = _userManager.GetAllUsers().ToList());
        }

        public IUserModel CreateUserModel()
        {
            return _userManager.CreateUserModel();
        }

        public void Save(IUserModel userModel)
        {
            try
            {
                _userManager.Save(userModel);
            }
            finally
            {
                // The cache is cleared in finally, so even a failed save forces a reload.
                Invalidate();
            }
        }

        private void Invalidate()
        {
            _userCache = null;
        }
    }
}
