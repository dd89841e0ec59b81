/*
 * Identifies a wizard step by a key and a display name; the two shared instances, Initial and
 * Unknown, use their own property names as both key and name.
 */
namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardStepDescriptor
    {
        internal WizardStepDescriptor(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }
        public string Name { get; }

        public static WizardStepDescriptor Initial { get; } = new WizardStepDescriptor(nameof(Initial), nameof(Initial));
        public static WizardStepDescriptor Unknown { get; } = new WizardStepDescriptor(nameof(Unknown), nameof(Unknown));
    }
}
