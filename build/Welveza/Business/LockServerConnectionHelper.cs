/*
 * Blocks the calling thread until two conditions hold: a static connection flag shared by all
 * instances and set through the static property, and registration reported by the injected lock
 * manager. Both are re-checked every 100 ms, with each check written to the debug log.
 */
namespace WELVEZA.Business ;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Threading;
public class LockServerConnectionHelper {
  private readonly ILockManager _lockManager;
  private readonly ILogger _logger;
  private static bool _isConnectedToLockServer;
  public LockServerConnectionHelper(ILockManager lockManager, ILogger logger) {
    this._lockManager = lockManager;
    this._logger = logger;
  }
  public static bool IsConnectedToLockServer {
    get => _isConnectedToLockServer;
    set => _isConnectedToLockServer = value;
  }
  public void WaitForLockServerConnection() {
    this._logger.Debug("[WaitForLockServerConnection] Enter");
    // There is no timeout, so the method returns only once both conditions are true.
    while (!IsConnectedToLockServer || !this._lockManager.IsRegistered) {
      Thread.Sleep(100);
      this._logger.Debug(string.Format("[WaitForLockServerConnection] Checking.. IsConnectedToLockServer: '{0}', IsRegistered: '{1}'", IsConnectedToLockServer, this._lockManager.IsRegistered));
    }
    this._logger.Debug("[WaitForLockServerConnection] Exit end");
  }
}
