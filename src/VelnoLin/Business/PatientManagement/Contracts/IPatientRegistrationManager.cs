/*
 * Manages the registered patient; owners attach bool validators and async interceptors, each given
 * the new and current registration, and can take a disposable lock on registration changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientRegistrationManager
    {
        IPatientModel RegisteredPatient { get; }

        /// <summary>
        /// Removal takes the same owner and callback pair used when adding.
        /// </summary>
        void AddPatientRegistrationValidator(object owner, PatientRegistrationValidator validatorCallback);
        void RemovePatientRegistrationValidator(object owner, PatientRegistrationValidator validatorCallback);

        void AddPatientRegistrationInterceptor(object owner, PatientRegistrationInterceptorAsync interceptorCallback);
        void RemovePatientRegistrationInterceptor(object owner, PatientRegistrationInterceptorAsync interceptorCallback);

        Task RegisterPatientAsync(IPatientModel patient, CancellationToken cancellationToken = default);
        void RegisterPatient(IPatientModel patient);
        bool CanRegisterPatient(IPatientModel patient);

        /// <summary>
        /// Dispose the returned object to release the lock.
        /// </summary>
        IDisposable AcquireRegistrationChangeLock();
    }

    /// <summary>
    /// Receives the proposed patient first and the current one second.
    /// </summary>
    public delegate bool PatientRegistrationValidator(IPatientModel newRegistration, IPatientModel currentRegistration);
    public delegate Task PatientRegistrationInterceptorAsync(IPatientModel newRegistration, IPatientModel currentRegistration, CancellationToken cancellationToken);
}
