#region USING DIRECTIVES

using System;

#endregion

namespace VelnoLin.Infrastructure.Advanced.WindowsServiceManagement
{
    /// <summary>
    /// Summary:
    ///     Represents a pledge to be error-free for a specified number of seconds. Generally speaking, an
    ///     VelnoLin system is attempting to fix a service that is exhibiting erratic behavior. If
    ///     the service is exhibiting erratic behavior, we want to attempt to fix it. But if the
    ///     service continues to have problems after X number of attempts, eventually it makes sense to
    ///     give up and try something else. This class allows the user to specify a restart delay
    ///     value for each of up to three restart delays they wish to make.
    /// </summary>
    public class ServiceRestartDescriptor
    {
        /// <summary>
        /// Only the service name is checked; this value is stored as given, with no range check, so
        /// zero or negative values pass through unchanged.
        /// </summary>
        private readonly int _ErrorFreePeriodUntilResetInSeconds;
        private readonly int[] _RestartDelaysInMilliseconds;
        private readonly string _serviceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceRestartDescriptor"/> class.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="errorFreePeriodUntilResetInSeconds">The error free period until reset period of time in seconds.</param>
        /// <param name="restartDelaysInMilliseconds">The restart delays in milliseconds.
        /// <para>This parameter is an array with a minimum of one, and a maximum of three entries.</para></param>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="restartDelaysInMilliseconds"/> is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown if <paramref name="serviceName"/> is null or whitespace, or <paramref name="restartDelaysInMilliseconds"/> does not have array length in [1,3].</exception>
        public ServiceRestartDescriptor(string serviceName, int errorFreePeriodUntilResetInSeconds, int[] restartDelaysInMilliseconds)
        {
            if (string.IsNullOrWhiteSpace(serviceName))
                throw new ArgumentException("serviceName must not be null or whitespace");
            if (restartDelaysInMilliseconds == null)
                throw new ArgumentNullException("restartDelaysInMilliseconds");
            // One to three delays are accepted, matching the three restart attempts this
            // descriptor describes; an empty array or a fourth entry throws here instead of being
            // silently truncated.
            if (restartDelaysInMilliseconds.Length < 1 || restartDelaysInMilliseconds.Length > 3)
                throw new ArgumentException(string.Format("Array length of {0} must be in [1,3]. Given {1}",
                    "RestartDelaysInMilliseconds",
                    restartDelaysInMilliseconds.Length));

            // All validation runs before any field is assigned, so a rejected argument never
            // leaves a partly built instance.
            _serviceName = serviceName;
            _ErrorFreePeriodUntilResetInSeconds = errorFreePeriodUntilResetInSeconds;
            // The caller's array is stored by reference, so later changes to it by the caller show
            // through RestartDelaysInMilliseconds.
            _RestartDelaysInMilliseconds = restartDelaysInMilliseconds;
        }

        /// <summary>
        /// Error-free period in seconds
        /// </summary>
        /// <value>
        /// The error free period until reset in seconds.
        /// </value>
        public int ErrorFreePeriodUntilResetInSeconds
        {
            get { return _ErrorFreePeriodUntilResetInSeconds; }
        }
        /// <summary>
        /// Supply Windows with the next restart delay
        /// </summary>
        /// <value>The restart delays in milliseconds.</value>
        public int[] RestartDelaysInMilliseconds
        {
            // Returns the same array instance held by this object, not a copy; writing into it
            // changes the stored delays even though the field is readonly.
            get { return _RestartDelaysInMilliseconds; }
        }
        /// <summary>
        /// Windows Service name
        /// </summary>
        /// <value>The name of the service.</value>
        public string ServiceName
        {
            get { return _serviceName; }
        }
    }
}
