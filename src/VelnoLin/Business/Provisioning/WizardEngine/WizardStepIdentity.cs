/*
 * Pairs a numeric id with a description; ToString renders both as Name='value' pairs joined by " -
 * ".
 */
namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardStepIdentity
    {
        public int Id { get; }
        public string Description { get; }

        public override string ToString()
        {
            return string.Format("{0}='{1}' - {2}='{3}'", nameof(Id), Id, nameof(Description), Description);
        }
    }
}
