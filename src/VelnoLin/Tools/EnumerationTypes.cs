/*
 * Declares the sensor holder system and sex enumerations; Unknown is Sex's zero value.
 */
namespace VelnoLin.Tools
{
    public enum SensorHolderSystem
    {
        XiosXg,
        AimRight
    }

    public enum Sex
    {
        Unknown,
        Male,
        Female
    }
}
