using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Data.Dto
{
  public static class Extensions
  {
    #region UserDto

    public static string FullName(this UserDto userDto)
    {
      var strBuilder = new StringBuilder();

      strBuilder.Append(userDto.Degree);
      strBuilder.Append(" ");
      strBuilder.Append(userDto.FirstName);
      strBuilder.Append(" ");
      strBuilder.Append(userDto.LastName);

      // Trim drops the separator spaces left when Degree is empty, e.g. " Ann Lee" becomes "Ann
      // Lee".
      return strBuilder.ToString().Trim();
    }

    #endregion

    #region MediaBaseDto

    public static IEnumerable<string> SplitAnatomicRegions(this string anatomicRegions)
    {
      // "Knee;;Hip," yields two entries.
      return anatomicRegions.Split(new[] {",", ";"}, StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool IsOutsourced(this MediaBaseDto mediaBaseDto)
    {
      // "-" counts as no location.
      return !StringExtensions.IsNullOrEmpty(mediaBaseDto.OutsourcedLocation) && mediaBaseDto.OutsourcedLocation != "-";
    }

    public static string GetMediaFileName(this MediaBaseDto mediaBaseDto)
    {
      var strBuilder = new StringBuilder();

      // D9 pads the key to nine digits, so key 42 gives "000000042_". A category that is not a
      // defined MediaCategory member makes GetName return null, which leaves the name ending in
      // the underscore.
      strBuilder.AppendFormat("{0}_", mediaBaseDto.Key.ToString("D9"));
      strBuilder.AppendFormat("{0}", Enum.GetName(typeof(MediaCategory), mediaBaseDto.Descriptor.Category));

      return strBuilder.ToString();
    }

    /// <summary>
    ///   The FilePath property is always based on the MediaBaseDto.Key property. To allow access
    ///   of both the media content as well as the snapshot images, this method will return
    ///   the FilePath of a MediaBaseDto with its file extension replaced by '.snapshot.png'.
    /// </summary>
    /// <param name="mediaBaseDto">The MediaBaseDto containing a properly populated FilePath property.</param>
    /// <returns>FilePath with the file extension replaced by '.snapshot.png'.</returns>
    public static string BuildSnapshotPath(this MediaBaseDto mediaBaseDto)
    {
      return Path.ChangeExtension(mediaBaseDto.FilePath, ".snapshot.png");
    }

    #endregion    

    #region DtoStandardBase

    /// <summary>
    /// Fills what a new record lacks before it is inserted: a record without a Guid gets a new one.
    /// </summary>
    public static void InitializeUnknownEntityProperties(this Base.DtoStandardBase dto)
    {
      if (dto.Guid == Guid.Empty)
        dto.Guid = Guid.NewGuid();
    }

    /// <summary>
    /// Takes the values of the given record into the stored one of the same type; the stored record keeps its Key.
    /// </summary>
    public static void UpdateEntityProperties<TDto>(this TDto stored, TDto given) where TDto : Base.DtoBase
    {
      foreach (var property in typeof(TDto).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
      {
        if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && property.Name != nameof(Base.DtoBase.Key))
          property.SetValue(stored, property.GetValue(given));
      }
    }

    /// <summary>
    /// Marks the record as deleted at the given time.
    /// </summary>
    public static TDto MarkAsDeleted<TDto>(this TDto dto, DateTime deletionDate) where TDto : Base.DtoStandardBase
    {
      dto.IsDeleted = true;
      dto.DeletionDate = deletionDate;
      return dto;
    }

    public static IEnumerable<TDto> MarkAsDeleted<TDto>(this IEnumerable<TDto> dtos, DateTime deletionDate) where TDto : Base.DtoStandardBase
      => System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(dtos, dto => dto.MarkAsDeleted(deletionDate)));

    /// <summary>
    /// Takes the deletion mark off the record.
    /// </summary>
    public static TDto MarkAsUnDeleted<TDto>(this TDto dto) where TDto : Base.DtoStandardBase
    {
      dto.IsDeleted = false;
      dto.DeletionDate = null;
      return dto;
    }

    public static IEnumerable<TDto> MarkAsUnDeleted<TDto>(this IEnumerable<TDto> dtos) where TDto : Base.DtoStandardBase
      => System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(dtos, dto => dto.MarkAsUnDeleted()));

    #endregion
  }
}
