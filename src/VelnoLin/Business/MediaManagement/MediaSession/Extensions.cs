/*
 * Converts stored media session records into summary objects and writes a metadata object tree
 * into a StringBuilder as indented text lines. A session counts as anonymous when its title is
 * blank.
 */
using System;
using System.Linq;
using System.Text;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
	internal static class Extensions
	{
		public static MediaSessionSummary ToSummary(this MediaSessionDto mediaSessionDto)
		{
			// The anonymity flag comes from IsAnonymous, and each workspace record is mapped
			// through the private overload, which keeps only its workspace type.
			return new MediaSessionSummary(mediaSessionDto.Guid, mediaSessionDto.PatientGuid, mediaSessionDto.Title,
				mediaSessionDto.IsAnonymous(), mediaSessionDto.CreationTimeStamp,
				mediaSessionDto.LastModified, mediaSessionDto.RecentListDate, mediaSessionDto.PreviewFile,
				mediaSessionDto.MediaWorkspaceDtos.Select(ToSummary).ToList());
		}

		private static MediaWorkspaceSummary ToSummary(this object mediaWorkspaceDto) //DANGEROUS Conversion Method
		{
            return new MediaWorkspaceSummary(((MediaWorkspaceDto)mediaWorkspaceDto).WorkspaceType);
		}

		public static void AppendHash(this MetaObject metaObject, StringBuilder sb, string tab = null)
		{
			// Each level writes its own header line and then its properties one tab deeper. For
			// example, a root at "" lists its properties at "\t", and a nested object's properties
			// go at "\t\t".
			sb.AppendLine(tab + metaObject.MapIdentifier + " - " + metaObject.MetaObjectVersion + " - " +
				metaObject.Version);
			// A null tab concatenates as empty, so the first level starts unindented.
			tab += "\t";
			foreach (var metaProperty in metaObject.Properties)
			{
				sb.AppendLine(tab + metaProperty.Name + " - " + metaProperty.DeclaringMapIdentifier + " - " +
					metaProperty.DeclaringMapVersion);
				foreach (var value in metaProperty.Values)
				{
					switch (value)
					{
					case null:
						// A null value still takes a line, so the output marks where it occurs.
						sb.AppendLine(tab + "NULL");
						break;
					case MetaObject o:
						AppendHash(o, sb, tab);
						break;
					default:
						sb.AppendLine(tab + value);
						break;
					}
				}
			}
		}

		public static bool IsAnonymous(this MediaSessionDto mediaSessionDto)
		{
			// A null, empty or whitespace-only title makes the session anonymous.
			return string.IsNullOrWhiteSpace(mediaSessionDto.Title);
		}
	}

	internal class LockedOutInfo
	{
		public bool MediaWasRemoved { get; set; }
		public string ClientFriendlyName { get; set; }
	}
}
