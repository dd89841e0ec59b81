/*
 * Treats a DTO whose Key is zero as new, needing insertion.
 */
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Data.Services
{
    public class DataServiceHelpers
    {
        public static bool IsToBeInserted(DtoBase item) => item.Key == 0;
    }
}
