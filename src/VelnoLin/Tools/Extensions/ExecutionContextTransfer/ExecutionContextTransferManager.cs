using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer
{
    /// <summary>
    /// The one manager of the process. The captured data holds, for each registered handler that
    /// has a value, its identifier and its bytes; AssignValues hands each part back to the handler
    /// of that identifier and skips parts that no registered handler claims.
    /// </summary>
    public sealed class ExecutionContextTransferManager : IExecutionContextTransferManager
    {
        private readonly object _lock = new object();
        private readonly List<IExecutionContextTransferHandler> _handlers = new List<IExecutionContextTransferHandler>();

        public static ExecutionContextTransferManager Instance { get; } = new ExecutionContextTransferManager();

        private ExecutionContextTransferManager()
        {
        }

        private IExecutionContextTransferHandler[] Handlers
        {
            get
            {
                lock (_lock)
                    return _handlers.ToArray();
            }
        }

        public void RegisterHandler(IExecutionContextTransferHandler transferHandler)
        {
            lock (_lock)
            {
                // A second handler of the same identifier replaces the first.
                _handlers.RemoveAll(handler => handler.Identifier == transferHandler.Identifier);
                _handlers.Add(transferHandler);
            }
        }

        public byte[] CaptureValues()
        {
            var values = new List<KeyValuePair<string, byte[]>>();
            foreach (var handler in Handlers)
            {
                if (handler.TryGet(out var data) && data != null)
                    values.Add(new KeyValuePair<string, byte[]>(handler.Identifier, data));
            }

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(values.Count);
                foreach (var value in values)
                {
                    writer.Write(value.Key);
                    writer.Write(value.Value.Length);
                    writer.Write(value.Value);
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        public void AssignValues(byte[] data)
        {
            if (data == null || data.Length == 0)
                return;

            var handlers = Handlers;
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var identifier = reader.ReadString();
                    var value = reader.ReadBytes(reader.ReadInt32());
                    handlers.FirstOrDefault(handler => handler.Identifier == identifier)?.Set(value);
                }
            }
        }

        public void ClearValues()
        {
            foreach (var handler in Handlers)
                handler.Clear();
        }
    }
}
