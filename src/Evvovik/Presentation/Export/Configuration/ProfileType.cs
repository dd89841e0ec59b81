/*
 * Names two profile kinds, each tagged with a matching StringValue text.
 */
namespace Evvovik.Presentation.Export.Configuration
{
    public enum ProfileType
    {
        [StringValue("TwoD")]
        TwoD = 0,

        [StringValue("Email")]
        Email = 1
    }
}
