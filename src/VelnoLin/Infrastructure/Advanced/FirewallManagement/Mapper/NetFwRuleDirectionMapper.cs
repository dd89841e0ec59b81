/*
 * Maps a boolean inbound flag to the Windows Firewall rule direction enum and back again. Inbound
 * is true and outbound is false in both methods, so a direction set from a bool reads back as the
 * same bool.
 */
using System;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement.Mapper
{
   internal abstract class NetFwRuleDirectionMapper
   {
      public static NetFwTypeLib.NET_FW_RULE_DIRECTION_ GetNetFwRuleDirectionByIsInbound(bool isInbound)
      {
         // Every bool gives a direction, and false always becomes outbound.
         if (isInbound)
         {
            return NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
         }
         else
         {
            return NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
         }
      }

      public static bool GetIsInboundByNetFwRuleDirection(NetFwTypeLib.NET_FW_RULE_DIRECTION_ netFwRuleDirection)
      {
         switch (netFwRuleDirection)
         {
            case NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN:
               return true;
            case NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT:
               return false;
            case NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_MAX:
               return false;
         }
         // Direction values outside the three listed cases throw here.
         throw new ArgumentOutOfRangeException("netFwRuleDirection");
      }
   }
}
