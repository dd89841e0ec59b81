/*
 * Converts between the Windows Firewall COM action enum and a boolean allow-traffic flag, with one
 * method for each direction. Allow maps to true and block maps to false in both methods, so a
 * block action set from a bool reads back as false.
 */
using System;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement.Mapper
{
   internal class NetFwActionMapper
   {
      public static bool GetAllowTrafficByNetFwAction(NetFwTypeLib.NET_FW_ACTION_ netFwAction)
      {
         switch (netFwAction)
         {
            case NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW:
               return true;
            case NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_BLOCK:
               return false;
            case NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_MAX:
               return true;
         }
         // Any action value not matched by the cases above ends here and throws.
         throw new ArgumentOutOfRangeException("netFwAction");
      }

      public static NetFwTypeLib.NET_FW_ACTION_ GetNetFwActionByAllowTraffic(bool allowTraffic)
      {
         // Every bool has a result, so this method never throws.
         if (allowTraffic)
         {
            return NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
         }
         else
         {
            return NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
         }
      }
   }
}
