/*
 * Holds the text for a job step: a short and a long description, plus messages for when the step
 * starts, finishes successfully and finishes with an error. All five properties have public
 * setters, so they can be filled or changed after construction, and each is null until assigned.
 */
namespace VelnoLin.Business.Provisioning.JobEngine
{
    public class JobStepMessages
    {
        public string StepDescription
        {
            get => _StepDescription;
            set
            {
                _StepDescription = value;
            }
        }
        private string _StepDescription;

        public string StepLongDescription
        {
            get => _StepLongDescription;
            set
            {
                _StepLongDescription = value;
            }
        }
        private string _StepLongDescription;

        public string StepStarting
        {
            get => _StepStarting;
            set
            {
                _StepStarting = value;
            }
        }
        private string _StepStarting;

        public string StepDoneSuccess
        {
            get => _StepDoneSuccess;
            set
            {
                _StepDoneSuccess = value;
            }
        }
        private string _StepDoneSuccess;

        public string StepDoneError
        {
            get => _StepDoneError;
            set
            {
                _StepDoneError = value;
            }
        }
        private string _StepDoneError;
    }
}
