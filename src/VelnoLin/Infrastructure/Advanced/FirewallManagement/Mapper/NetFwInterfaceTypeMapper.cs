/*
 * Turns the flags of an InterfaceType value into a comma-separated list of enum member names. The
 * flags are tested in a fixed order (Lan, RemoteAccess, Wireless), so the text does not depend on
 * how the caller combined them.
 */
using System;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement.Mapper
{
   internal abstract class NetFwInterfaceTypeMapper
   {
      public static string GetNetFwInterfaceType(InterfaceType interfaceType)
      {
         string res = string.Empty;
         // When every bit of All is set, only "All" is written and the single flags are not
         // listed.
         if ((interfaceType & InterfaceType.All) == InterfaceType.All)
         {
            res = InterfaceType.All.ToString();
         }
         else
         {
            if ((interfaceType & InterfaceType.Lan) == InterfaceType.Lan)
            {
               // A comma goes only between names, so Lan|Wireless gives "Lan,Wireless".
               if (!string.IsNullOrEmpty(res)) res += ",";
               res += InterfaceType.Lan.ToString();
            }

            if ((interfaceType & InterfaceType.RemoteAccess) == InterfaceType.RemoteAccess)
            {
               if (!string.IsNullOrEmpty(res)) res += ",";
               res += InterfaceType.RemoteAccess.ToString();
            }

            if ((interfaceType & InterfaceType.Wireless) == InterfaceType.Wireless)
            {
               if (!string.IsNullOrEmpty(res)) res += ",";
               res += InterfaceType.Wireless.ToString();
            }

            // None of the three flags matched, so there is no name to return.
            if (string.IsNullOrEmpty(res))
            {
               throw new InvalidOperationException("Unexpected interface type.");
            }
         }
         return res;
      }
   }
}
