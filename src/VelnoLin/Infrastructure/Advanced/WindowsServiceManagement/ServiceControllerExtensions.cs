/*
 * Blocks the calling thread while it polls a Windows service's status every 250 ms, refreshing the
 * ServiceController before each comparison. One method waits while the status still equals a given
 * value; the other waits until the status equals it. Both throw on cancellation or once the
 * elapsed time exceeds the timeout.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VelnoLin.Infrastructure.Advanced.WindowsServiceManagement
{
    public static class ServiceControllerExtensions
    {
        /// <summary>
        /// Returns the first status that differs from the given one. If the status already differs
        /// after the first refresh, it returns at once without checking the timeout.
        /// </summary>
        public static ServiceControllerStatus WaitWhileStatus(this ServiceController sc, ServiceControllerStatus desiredStatus, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var startTime = DateTime.UtcNow;
            cancellationToken.ThrowIfCancellationRequested();
            sc.Refresh();

            while (desiredStatus == sc.Status)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The start time is taken before the first refresh, so the elapsed time includes
                // it.
                if (DateTime.UtcNow - startTime > timeout) { throw new System.ServiceProcess.TimeoutException("Timeout during waiting for status of service '" + sc.ServiceName + "'."); }

                Thread.Sleep(250);
                sc.Refresh();
            }

            return sc.Status;
        }
        
        /// <summary>
        /// The receiver is cast to ServiceController each time it is used, so an object of any
        /// other type throws InvalidCastException at the first Refresh.
        /// </summary>
        internal static void WaitForStatus(this object sc, ServiceControllerStatus desiredStatus, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Only values that ServiceControllerStatus does not define are rejected. The three
            // explicit comparisons just let common values skip the Enum.IsDefined call.
            if (desiredStatus != ServiceControllerStatus.Stopped &&
                desiredStatus != ServiceControllerStatus.Running &&
                desiredStatus != ServiceControllerStatus.Paused &&
                !Enum.IsDefined(typeof(ServiceControllerStatus), desiredStatus))
            {
                throw new InvalidEnumArgumentException(nameof(desiredStatus), (int)desiredStatus, typeof(ServiceControllerStatus));
            }

            DateTime startTime = DateTime.UtcNow;
            cancellationToken.ThrowIfCancellationRequested();
            ((ServiceController)sc).Refresh();

            while (((ServiceController)sc).Status != desiredStatus)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (DateTime.UtcNow - startTime > timeout) { throw new System.ServiceProcess.TimeoutException("Timeout during waiting for status of service '" + ((ServiceController)sc).ServiceName + "'."); }
                Thread.Sleep(250);
                ((ServiceController)sc).Refresh();
            }
        }
    }
}
