namespace Evvovik.Presentation.PatientManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Evvovik.Business.PatientManagement.Contracts;

    /// <summary>
    /// Command line interpreter
    /// </summary>
    internal class CommandLineInterpreter
    {
        /// <summary>
        /// The patient management controller
        /// </summary>
        private readonly IPatientManagement _patientManagement;

        /// <summary>
        /// The patient Display model
        /// </summary>
        private readonly IPatientDisplayModel _patientDisplayModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineInterpreter" /> class.
        /// </summary>
        /// <param name="patientManagement">THe patient</param>
        /// <param name="patientDisplayModel">The models in actual usage</param>
        public CommandLineInterpreter(IPatientManagement patientManagement, IPatientDisplayModel patientDisplayModel)
        {
            this._patientDisplayModel = patientDisplayModel;
            this._patientManagement = patientManagement;
        }

        /// <summary>
        /// Execed the command line register for patient.
        /// </summary>
        /// <param name="commandLineParts">The command line parts.</param>
        public void Execute(List<string> commandLineParts)
        {
            // An empty argument list is ignored. Only the first part is used and any further parts
            // are skipped.
            if (commandLineParts.Count < 1)
            {
                return;
            }

            // int.Parse throws FormatException or OverflowException on a non-numeric or
            // out-of-range first argument; nothing here catches it.
            var patientId = int.Parse(commandLineParts.First());
            this._patientManagement.RegisterPatientAndShowTimeline(patientId, this._patientDisplayModel);
        }
    }
}
