// Stand-in for the volume access types of the native C++/CLI library VelnoLin.Tools.CppCliLib.
// What it does for real: the contracts between a volume scan and the object that supplies its voxels, and
// VolumeAccessTasks, which tracks the tasks that read volumes and runs a release after all of them finished.
// What not: DicomImportParameter carries none of the native DICOM import settings (nothing reads them).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>Supplies data that an owner keeps outside of its own storage.</summary>
    public interface IExternalDataSupplier
    {
        string GetRelativePathToExternalData();

        void SetRelativePathToExternalData(string path);

        /// <summary>Frees the data; it is loaded again on the next request.</summary>
        void ReleaseData();
    }

    /// <summary>An object whose data comes from an IExternalDataSupplier.</summary>
    public interface IExternalDataOwner
    {
        IExternalDataSupplier GetExternalDataSupplier();

        void SetExternalDataSupplier(IExternalDataSupplier dataSupplier);
    }

    /// <summary>Supplies the voxels of a volume scan.</summary>
    public interface IVolumeSupplier : IExternalDataSupplier
    {
        event ProgressChangedEventHandler LoadProgressChanged;

        /// <summary>The loaded volume, or null before LoadVolume finished.</summary>
        SliceImage3DUShortCli GetVolume();

        Task<SliceImage3DUShortCli> LoadVolume();

        string GetVolumeFileExtension();

        void SaveVolume(string target);

        /// <summary>Takes the loaded volume of another supplier over.</summary>
        void TakeOverData(IVolumeSupplier supplierToTakeDataFrom);
    }

    /// <summary>The settings a volume was imported from plain DICOM data with.</summary>
    public class DicomImportParameter
    {
    }

    /// <summary>The tasks that read volume data, so that a volume is released only after its readers finished.</summary>
    public sealed class VolumeAccessTasks
    {
        private readonly List<Task> _tasks = new List<Task>();

        private VolumeAccessTasks()
        {
        }

        public static VolumeAccessTasks Instance { get; } = new VolumeAccessTasks();

        /// <summary>Tracks a task that reads volume data.</summary>
        public void AddTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.RemoveAll(t => t.IsCompleted);
                _tasks.Add(task);
            }
        }

        /// <summary>Runs action once every tracked task has finished (at once when none runs); it gets those tasks.</summary>
        public Task EnqueueWhenAllFinished(Action<Task[]> action)
        {
            Task[] running;
            lock (_tasks)
            {
                _tasks.RemoveAll(t => t.IsCompleted);
                running = _tasks.ToArray();
            }
            if (running.Length == 0)
            {
                action(running);
                return Task.FromResult(0);
            }
            var release = Task.Factory.ContinueWhenAll(running, action);
            AddTask(release);
            return release;
        }
    }
}
