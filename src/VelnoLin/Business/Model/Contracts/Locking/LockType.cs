/*
 * Lock categories in which Media is 2, Session 3 and ExposureEditor 6.
 */
namespace VelnoLin.Business.Model.Contracts.Locking
{
    public enum LockType
    {
        None, // invalid
        Media = 2,
        Session,
        Patient,
        Finding,
        ExposureEditor
    }
}
