/*
 * Keeps a directory index up to date on one background thread. AddPath calls and the watcher's
 * created and deleted events become ScanAction items on a blocking queue, and a worker drains them
 * in arrival order. Each item is applied to the DirectoryIndexImplementation under a lock on this
 * instance. GetFlatDirectoryFullNames takes the same lock, so a read never overlaps an applied
 * change, but items still queued are not yet visible.
 */
using VelnoLin.Tools.Extensions.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Business.Model.ExternalMetaData
{
   internal class DirectoryIndexQueingWrapper
   {
      private readonly DirectoryIndexImplementation _implementation;
      private readonly BlockingCollection<ScanAction> _actionQueue;

      /// <summary>
      /// Assumes it has FULL ACCESS to the share.
      /// </summary>
      public DirectoryIndexQueingWrapper(IDirectoryWatcher directoryWatcher)
      {
         _actionQueue = new BlockingCollection<ScanAction>();

         directoryWatcher.DirectoryCreated += OnDirectoryCreated;
         directoryWatcher.DirectoryDeleted += OnDirectoryDeleted;
         _implementation = new DirectoryIndexImplementation();

         // Because the thread is a background thread, its endless loop does not keep the process
         // alive at exit.
         var thread = new Thread(WorkerLoop) { IsBackground = true };
         thread.Name = "DirectoryIndexQueingWorker";
         thread.Start();
      }

      private void WorkerLoop()
      {
         while (true)
         {
            // Take blocks while the queue is empty, and the loop has no exit condition.
            var action = _actionQueue.Take();

            lock (this)
            {
               var eventType = action.Event;
               // An event value without a matching case is removed from the queue and ignored.
               switch (eventType)
               {                  
                  case IndexEvent.PathAdded:
                     _implementation.AddPath(action.Directory, action.Depth);
                     break;
                  case IndexEvent.DirectoryDeleted:
                     _implementation.OnDirectoryDeleted(action.Directory);
                     break;
                  case IndexEvent.DirectoryCreated:
                     _implementation.OnDirectoryCreated(action.Directory);
                     break;
               }
            }
         }
      }

      /// <summary>
      /// Returns a copy of all directory paths.
      /// </summary>
      public IReadOnlyCollection<string> GetFlatDirectoryFullNames()
      {
         lock (this)
         {
            return _implementation.GetFlatDirectoryFullNames();
         }
      }

      public void AddPath(string path, int depth)
      {
         _actionQueue.Add(new ScanAction
         {
            Event = IndexEvent.PathAdded,
            Directory = path,
            Depth = depth
         });
      }

      /// <summary>
      /// The handler only enqueues, so the watcher's callback returns without waiting for the index
      /// lock.
      /// </summary>
      private void OnDirectoryCreated(string fullDirectoryName)
      {
         _actionQueue.Add(new ScanAction
         {
            Event = IndexEvent.DirectoryCreated,
            Directory = fullDirectoryName,
         });
      }

      private void OnDirectoryDeleted(string fullDirectoryName)
      {
         _actionQueue.Add(new ScanAction
         {
            Event = IndexEvent.DirectoryDeleted,
            Directory = fullDirectoryName,
         });
      }
   }
}
