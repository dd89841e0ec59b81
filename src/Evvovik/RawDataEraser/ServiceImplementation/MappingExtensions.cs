/*
 * Converts between plugin descriptions, the stored settings datagrams and the EraseJob handed to
 * the queue. New plugin descriptions become datagrams with every category enabled and the default
 * retention period. An eraser datagram becomes a job that carries only its enabled categories.
 */
using System.Linq;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  internal static class MappingExtensions
  {
    public static EraserDatagram ToDatagram(this EraserDescription description)
    {
      return new EraserDatagram()
               {
                 Guid = description.Guid,
                 Title = description.Title,
                 RawDataCategories = description.DataCategories.Select(ToDatagram).ToList()
               };
    }

    /// <summary>
    /// Default settings for a newly seen category: enabled, with the plugin's default retention
    /// period as the effective period.
    /// </summary>
    public static RawDataCategoryDatagram ToDatagram(this DataCategoryDescription description)
    {
      return new RawDataCategoryDatagram()
               {
                 Guid = description.Guid,
                 Title = description.Title,
                 EffectivePeroidInDays = description.DefaultRetentionPeriodInDays,
                 IsEnabled = true
               };
    }

    public static EraseJob ToEraseJob(this EraserDatagram eraserDatagram)
    {
      // Disabled categories are dropped here. An eraser with no enabled category still yields a
      // job, but with an empty category list.
      var enabledCategories =
        eraserDatagram.RawDataCategories
          .Where(it => it.IsEnabled)
          .Select(ToEraseParameters)
          .ToList();
      return new EraseJob()
      {
        EraserGuid = eraserDatagram.Guid,
        RawDataCategories = enabledCategories
      };
    }

    /// <summary>
    /// Only the Guid and the effective retention period reach the plugin; title and enabled flag
    /// are left behind.
    /// </summary>
    public static CategoryEraseParameters ToEraseParameters(this RawDataCategoryDatagram datagram)
    {
      return new CategoryEraseParameters()
      {
        Guid = datagram.Guid,
        EffectiveRetentionPeriodInDays = datagram.EffectivePeroidInDays
      };
    }
  }
  
}
