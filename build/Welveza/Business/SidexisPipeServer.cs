/*
 * Waits on a worker thread for a client to connect to a named pipe, and then shuts the application
 * and its proxy down with exit code 0. The connection alone is the signal; nothing is read from or
 * written to the pipe. The constructor needs a non-null logger service.
 */
using System.IO.Pipes;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using WELVEZA.Helper;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace WELVEZA.Business
{
  /// <summary>
  /// Establishes a named pipe communication with Sidexis to detect if Sidexis has exited
  /// </summary>
  public class SidexisPipeServer
  {
    private readonly ILogger          _logger;
    private          NamedPipeServerStream _pipeServer;

    /// <summary>Ctor</summary>
    public SidexisPipeServer( [NotNull] ILoggerService loggerService )
    {
      if( loggerService == null ) throw new System.ArgumentNullException( "loggerService" );
      _logger = loggerService.GetLogger( GetType() );
    }

    public void WaitForSidexisConnectionAsync()
    {
      // Returns at once; the blocking wait below runs on the thread started here.
      ThreadHelper.CreateBackgroundThread( WaitForAndReactUponSidexisConnection ).Start();
    }

    private void WaitForAndReactUponSidexisConnection()
    {
        _logger.Debug( "[SidexisPipeServer/ServerThread] Waiting for connection to Sidexis..." );

        // Allows one server instance under this name, so only one client can connect.
        _pipeServer = new NamedPipeServerStream( "sidexispipe", PipeDirection.InOut, 1 );
        // Blocks this thread with no timeout until a client opens the pipe.
        _pipeServer.WaitForConnection();

        _logger.Debug( "[SidexisPipeServer/ServerThread] Waiting for connection to Sidexis... Connected! WELVEZA will be closed now." );
        ShutdownHandler.ShutdownWelvezaAndProxy( 0 );
    }
  }
}
