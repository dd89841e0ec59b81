/*
 * Reads and removes objects kept as one XML metadata entry plus separate binary entries. Public
 * properties of type byte[] or List<byte[]> marked XmlIgnore are left out of the XML and kept
 * under keys built from the main key, the property name and an index. TryLoadMetadata reads the
 * main entry and then those blob entries back into the object. DeleteMetadataBinaryData finds the
 * same properties and removes only their entries, leaving the main entry to the caller. Both use
 * InvokeOnPropertyOfType to pick properties and FromStreamOrDefault to deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.EO2RawDataEraser
{
    public static class SerializationExtensions
    {
        /// <summary>
        /// Example: key RawImageDTO.METADATA_KEY, property "RawDataCorrected" and index 2 give that
        /// key followed by "_RawDataCorrected_2". A single byte[] property always uses index 0.
        /// </summary>
        private static string GetMetadataPathForBlob(string metadataPath, string propertyName, int byteArrayIndexInList)
        {
            return metadataPath + "_" + propertyName + "_" + byteArrayIndexInList;
        }

        /// <summary>
        /// Serializes the runtime type, not the static type, and rewinds to position 0 so the
        /// reader starts at the beginning. The caller owns and disposes the stream.
        /// </summary>
        public static Stream ToStream(this object that)
        {
            var serializer = new XmlSerializer(that.GetType());
            var stream = new MemoryStream();
            serializer.Serialize(stream, that);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Returns null when the main entry is missing. With loadBinaryData false, only the XML
        /// fields are filled, and ignored properties keep whatever the parameterless constructor
        /// set.
        /// </summary>
        public static T TryLoadMetadata<T>(IMetadataFacade metadataFacade, Guid anchorGuid, string metadataNamespace, string metadataPath, bool loadBinaryData = true)
            where T : class
        {
            var metadataStream = metadataFacade.TryLoadMetadata(anchorGuid, metadataNamespace, metadataPath);
            var metadataInstance = FromStreamOrDefault<T>(metadataStream);

            if (metadataInstance == null)
            {
                return null;
            }

            // Optional BLOB loading, to allow loading meta-data only
            if (!loadBinaryData)
            {
                return metadataInstance;
            }

            // Load any BLOBs where of type byte[] and with the ignore attribute set
            InvokeOnPropertyOfType<byte[]>(
                                           metadataInstance,
                                           (byteArray, propertyInfo) =>
                                               {
                                                   var metadataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, 0);

                                                   var stream = metadataFacade.TryLoadMetadata(anchorGuid, metadataNamespace, metadataPathForBlob);
                                                   if (stream == null)
                                                   {
                                                       return;
                                                   }

                                                   var result = ToArray(stream);

                                                   // Set only when the blob entry exists; otherwise the
                                                   // property keeps its current value.
                                                   propertyInfo.SetValue(metadataInstance, result);
                                               });

            // Load any BLOBs where of type List<byte[]> and with the ignore attribute set
            InvokeOnPropertyOfType<List<byte[]>>(
                                                 metadataInstance,
                                                 (byteArrayList, propertyInfo) =>
                                                     {
                                                         // Reads entries at index 0, 1, 2 and so on until the
                                                         // first missing one, so indexes must be contiguous
                                                         // and a gap ends reading. Example: entries 0 and 1
                                                         // present give a list of two, with the loop stopping
                                                         // at 2. The new list replaces the property even when
                                                         // it is empty.
                                                         var result = new List<byte[]>();

                                                         var indexInList = 0;

                                                         while (true)
                                                         {
                                                             var metadataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, indexInList);

                                                             var stream = metadataFacade.TryLoadMetadata(anchorGuid, metadataNamespace, metadataPathForBlob);
                                                             if (stream == null)
                                                             {
                                                                 // meta-data key not found -> there are no more BLOBs saved
                                                                 break;
                                                             }

                                                             result.Add(ToArray(stream));

                                                             indexInList++;
                                                         }

                                                         propertyInfo.SetValue(metadataInstance, result);
                                                     });

            return metadataInstance;
        }

        /// <summary>
        /// Reloads the main entry only to find which properties carry blobs. Nothing is deleted if
        /// the main entry is missing, and the main entry itself is never deleted here.
        /// </summary>
        public static void DeleteMetadataBinaryData<T>(IMetadataFacade metadataFacade, Guid anchorGuid, string metadataNamespace, string metadataPath)
            where T : class
        {
            var metadataStream = metadataFacade.TryLoadMetadata(anchorGuid, metadataNamespace, metadataPath);
            var metadataInstance = FromStreamOrDefault<T>(metadataStream);

            DeleteMetadataBinaryData<T>(metadataFacade, anchorGuid, metadataNamespace, metadataPath, metadataInstance);
        }

        public static void DeleteMetadataBinaryData<T>(IMetadataFacade metadataFacade, Guid anchorGuid, string metadataNamespace, string metadataPath, T metadataInstance)
            where T : class
        {
            if (metadataInstance == null)
            {
                return;
            }

            // Delete any BLOBs where of type byte[] and with the ignore attribute set
            InvokeOnPropertyOfType<byte[]>(
                                           metadataInstance,
                                           (byteArray, propertyInfo) =>
                                               {
                                                   var metadataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, 0);
                                                   metadataFacade.DeleteMetadata(anchorGuid, metadataNamespace, metadataPathForBlob);
                                               });

            // Delete any BLOBs where of type List<byte[]> and with the ignore attribute set
            InvokeOnPropertyOfType<List<byte[]>>(
                                                 metadataInstance,
                                                 (byteArrayList, propertyInfo) =>
                                                     {
                                                         // Counts existing entries with HasMetadata from
                                                         // index 0 up to the first missing one. Example:
                                                         // entries 0 to 2 exist, so the count ends at 3 and
                                                         // the loop below deletes 2, 1 and then 0.
                                                         var indexInList = 0;

                                                         while (true)
                                                         {
                                                             var metadataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, indexInList);

                                                             if (!metadataFacade.HasMetadata(anchorGuid, metadataNamespace, metadataPathForBlob))
                                                             {
                                                                 // meta-data key not found -> there are no more BLOBs saved
                                                                 break;
                                                             }

                                                             indexInList++;
                                                         }

                                                         // Deleting from the highest index down keeps the
                                                         // remaining entries contiguous from 0 if a delete
                                                         // fails part way, so a later count from 0 still
                                                         // reaches all of them.
                                                         for (var calcCount = indexInList - 1; calcCount >= 0; calcCount--)
                                                         {
                                                             var metadataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, calcCount);
                                                             metadataFacade.DeleteMetadata(anchorGuid, metadataNamespace, metadataPathForBlob);
                                                         }
                                                     });
        }

        /// <summary>
        /// A null stream yields default(T), which is null for the classes used here. Malformed XML
        /// makes XmlSerializer throw InvalidOperationException. After a successful read, the stream
        /// is disposed.
        /// </summary>
        public static T FromStreamOrDefault<T>(this Stream that)
        {
            if (that == null)
            {
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            var result = (T)serializer.Deserialize(that);

            that.Dispose();

            return result;
        }

        /// <summary>
        /// Copies the input in 16 KiB chunks until Read returns 0, disposes the input and returns
        /// the collected bytes.
        /// </summary>
        private static byte[] ToArray(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];

            using (MemoryStream ms = new MemoryStream())
            {
                int read;

                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                input.Dispose();

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Selects public properties whose declared type is exactly T and that carry
        /// XmlIgnoreAttribute. It calls del only for properties whose current value is non-null.
        /// </summary>
        private static void InvokeOnPropertyOfType<T>(object metadata, Action<T, PropertyInfo> del)
            where T : class
        {
            var metadataType = metadata.GetType();
            var properties = metadataType.GetProperties().Where(it => it.PropertyType == typeof(T)).Where(it => it.GetCustomAttributes<XmlIgnoreAttribute>().Any()).ToList();

            foreach (var propertyInfo in properties)
            {
                var metadataPropertyValue = propertyInfo.GetValue(metadata) as T;

                if (metadataPropertyValue != null)
                {
                    del(metadataPropertyValue, propertyInfo);
                }
            }
        }
    }
}
