/*
 * Pairs a job step's key with its name, and both values are set only by the constructor because
 * their setters are private.
 */
namespace VelnoLin.Business.Provisioning.JobEngine
{
    public class JobStepDescriptor
    {
        public string Key
        {
            get => _Key;
            private set
            {
                _Key = value;
            }
        }
        private string _Key;

        public string Name
        {
            get => _Name;
            private set
            {
                _Name = value;
            }
        }
        private string _Name;

        /// <summary>
        /// There are no null checks here, so either argument may be null.
        /// </summary>
        public JobStepDescriptor(string key, string name)
        {
            Name = name;
            Key = key;
        }
    }
}
