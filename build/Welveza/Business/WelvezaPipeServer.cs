/*
 * Hosts a named pipe on a background thread that waits for a proxy client to connect, then writes
 * one line to that client and closes the stream. Initialize starts the first waiter.
 * ShutdownConnectedProxyAndCreateNewPipe writes to a client that is already connected and then
 * starts a fresh pipe. TryShutdownUnconnectedProxy opens a temporary pipe, waits up to a second,
 * writes and disposes it. Every path shares _namedPipeStream and _thread, and _namedPipeStream is
 * assigned on the waiter thread.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using WELVEZA.Helper;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Logging;

namespace WELVEZA.Business
{
    public class WelvezaPipeServer
    {
        /// <summary>
        /// This is the single line that WriteShutdownMessageToStream sends to the connected client.
        /// </summary>
        public const string ReadyMessage = "READY";

        public const string PIPE_NAME = "sidiinpipe";

        /// <summary>
        /// ThreadFunc assigns this on the background thread, while the calling thread reads and
        /// disposes it.
        /// </summary>
        private NamedPipeServerStream _namedPipeStream;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the current waiter thread, which CreateNewPipeAndWaitForProxy replaces each time
        /// it runs.
        /// </summary>
        private Thread _thread;

        public WelvezaPipeServer()
        {
            _logger = LoggerService.GetInstance().GetLogger(GetType());
        }

        public void Initialize()
        {
            _logger.Debug("[Initialize] Enter. Starting new Thread.");
            CreateNewPipeAndWaitForProxyAsync();
        }

        // Sends a shutdown message to a connected proxy and creates a new pipe
        public void ShutdownConnectedProxyAndCreateNewPipe()
        {
            try
            {
                _logger.Debug("[ShutdownConnectedProxyAndCreateNewPipe] Enter");

                // if proxy is connected
                if (_namedPipeStream.IsConnected)
                {
                    // Disposing the writer also closes this stream, so the pipe cannot be reused
                    // afterward.
                    WriteShutdownMessageToStream();
                }
                // if proxy isn't connected
                else
                {
                    _logger.Warn("[ShutdownConnectedProxyAndCreateNewPipe] Welveza Proxy Pipeserver (still) not connected");
                    // No new pipe is created on this path, so the existing waiter keeps waiting
                    // for a client.
                    return;
                }
                // Replaces the stream that the write closed, so a later proxy can connect.
                CreateNewPipeAndWaitForProxyAsync();
                _logger.Info("[ShutdownConnectedProxyAndCreateNewPipe] Exit end");
            }
            catch (Exception ex)
            {
                // This also catches the case where ThreadFunc has not yet assigned
                // _namedPipeStream and it is still null.
                _logger.Error("[ShutdownConnectedProxyAndCreateNewPipe] An exception was caught!", ex);
            }
        }

        public void TryShutdownUnconnectedProxy()
        {
            try
            {
                // temporarily create a new Pipe which tries to connect to a potentially running proxy instance
                CreateNewPipeAndWaitForProxySync();

                // The write happens whether or not a client connected within the wait. Writing to
                // an unconnected or null stream throws inside WriteShutdownMessageToStream, which
                // logs the error there.
                WriteShutdownMessageToStream();
            }
            catch (Exception ex)
            {
                _logger.Error("[TryShutdownUnconnectedProxy] Exception while communication with welveza proxy :" + ex.Message);
            }
            finally
            {
                // The temporary pipe is disposed in every case, and no new waiter is started here.
                _namedPipeStream?.Dispose();
                _logger.Info("[TryShutdownUnconnectedProxy] Exit end");
            }
        }

        private void CreateNewPipeAndWaitForProxySync()
        {
            // The caller blocks for at most 1000 ms while the waiter thread looks for a client.
            CreateNewPipeAndWaitForProxy(1000);
        }

        private void CreateNewPipeAndWaitForProxyAsync()
        {
            // The default timeout of 0 skips the Join, so this returns at once and leaves the
            // thread waiting.
            CreateNewPipeAndWaitForProxy();
        }

        private void CreateNewPipeAndWaitForProxy(int connectionTimeoutInMillis = 0)
        {
            try
            {
                _logger.Debug("[CreateNewPipeAndWaitForProxy] Enter");

                // Closing the previous stream and aborting the previous waiter before starting a new one
                // means a thread blocked in WaitForConnection is torn down, so at most one waiter thread is kept in _thread.
                _namedPipeStream?.Dispose();
                _thread?.Abort();

                _thread = ThreadHelper.CreateBackgroundThread(new Action(ThreadFunc));
                _thread.Start();
                // With 1000, the caller returns when the waiter thread finishes, that is once a
                // client connects, or after one second. Zero or a negative value never blocks.
                if (connectionTimeoutInMillis > 0)
                {
                    _thread.Join(connectionTimeoutInMillis);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("[CreateNewPipeAndWaitForProxy] An exception was caught!", ex);
            }
            finally
            {
                _logger.Debug("[CreateNewPipeAndWaitForProxy] Exit end");
            }
        }

        private void WriteShutdownMessageToStream()
        {
            try
            {
                _logger.Debug("[WriteShutdownMessageToStream] Enter");

                // Disposing the StreamWriter flushes the line and closes the underlying pipe, so
                // each stream carries exactly one message.
                using (var writer = new StreamWriter(_namedPipeStream))
                {
                    writer.WriteLine(ReadyMessage);
                }

                _logger.Debug("[WriteShutdownMessageToStream] Exit end");
            }
            catch (Exception ex)
            {
                _logger.Error("[WriteShutdownMessageToStream] An exception was caught!", ex);
            }
        }


        private void ThreadFunc()
        {
            try
            {
                _logger.Info("[ThreadFunc] Waiting for connection...");
                // With a maximum of 1 server instance, creating a second pipe of this name while
                // the old one is open throws. That is why the previous stream is disposed before a
                // new waiter starts.
                _namedPipeStream = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, 1);
                // This blocks the background thread until a client connects.
                _namedPipeStream.WaitForConnection();
                _logger.Info("[ThreadFunc] Waiting for connection... Connected.");
            }
            catch (Exception e)
            {
                _logger.Error("[ThreadFunc] An exception was caught!", e);
            }
        }
    }
}
