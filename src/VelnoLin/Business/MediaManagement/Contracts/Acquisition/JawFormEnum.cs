/*
 * Three jaw shapes stored as 0 to 2, read through IGeneralAcquisitionInfo.JawForm.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public enum JawFormEnum
    {
        Regular = 0,
        Pointed = 1,
        Angular = 2,
    }
}
