/*
 * Seven regions with implicit values from Air as 0 to PlaceHolder as 6, so reordering changes
 * their numbers.
 */
namespace VelnoLin.Business.MediaManagement.TransferFunction;

public enum RegionsEnum
{
   Air,
   Tissue,
   Dentin,
   Bone,
   Enamel,
   Metal,
   PlaceHolder,
}
