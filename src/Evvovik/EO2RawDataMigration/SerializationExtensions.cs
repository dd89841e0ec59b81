/*
 * Splits a metadata object into one XML entry plus separate raw blob entries when storing it
 * through ServiceFacade, and puts it back together when loading. InvokeOnPropertyOfType finds the
 * public byte[] and List<byte[]> properties marked XmlIgnore by reflection. StoreMetadata writes
 * each of those values under a path built by GetMetadataPathForBlob and then writes the XML.
 * TryLoadMetadata<T> reads the XML with FromStreamOrDefault and fills those properties from the
 * same paths, and HasBinaryDataFor probes those paths. Every blob path in these methods comes from
 * GetMetadataPathForBlob, so writing and reading agree on the names.
 */
using Evvovik.Api.AppServices.V2.Client;
using Evvovik.Api.AppServices.V2.Types.Metadata;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evvovik.EO2RawDataMigration
{
    public static class SerializationExtensions
    {
        /// <summary>
        /// Blobs are written before the XML. Null byte[] values and null lists are skipped, so no
        /// entry is written for them; a later TryLoadMetadata leaves such a byte[] null and turns
        /// such a list into an empty list.
        /// </summary>
        public static void StoreMetadata(this ServiceFacade serviceFacade, object metadata, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Store all byte[] properties as raw binary
            InvokeOnPropertyOfType(metadata, (byte[] byteArrayValue, PropertyInfo propertyInfo) =>
            {
                // A single byte[] property takes the default index 0, so its entry path always
                // ends in "_0".
                StoreByteArray(serviceFacade, byteArrayValue, entityType, anchorGuid, metadataNamespace, metadataPath, propertyInfo.Name);
            });

            InvokeOnPropertyOfType(metadata, (List<byte[]> byteArrayList, PropertyInfo propertyInfo) =>
            {
                // Each element gets its own path with a running index from 0, e.g. a property
                // Frames holding two arrays gives metadataPath_Frames_0 and metadataPath_Frames_1;
                // the load loop depends on this gap-free numbering.
                int byteArrayIndexInList = 0;
                foreach (var byteArrayValue in byteArrayList)
                {
                    StoreByteArray(serviceFacade, byteArrayValue, entityType, anchorGuid, metadataNamespace, metadataPath, propertyInfo.Name, byteArrayIndexInList);
                    byteArrayIndexInList ++;
                }
            });


            // Serialize the entire object. byte[] properties are changed to be ignored by XmlSerializer.
            serviceFacade.StoreMetadata(metadata.ToStream(), entityType, anchorGuid, metadataNamespace, metadataPath);
        }

        private static void StoreByteArray(ServiceFacade serviceFacade, byte[] byteArrayValue, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath, string propertyName, int byteArrayIndexInList = 0)
        {
            var metaDataPath = GetMetadataPathForBlob(metadataPath, propertyName, byteArrayIndexInList);
            // The wrapping stream is disposed once the store call returns.
            using (var memoryStream = new MemoryStream(byteArrayValue))
            {
                serviceFacade.StoreMetadata(memoryStream, entityType, anchorGuid, metadataNamespace, metaDataPath);
            }
        }

        /// <summary>
        /// Joins the parts with underscores, e.g. metadataPath "Scan", property "Data" and index 2
        /// give "Scan_Data_2".
        /// </summary>
        private static string GetMetadataPathForBlob(string metadataPath, string propertyName, int byteArrayIndexInList)
        {
            return metadataPath + "_" + propertyName + "_" + byteArrayIndexInList;
        }

        /// <summary>
        /// Serializes with XmlSerializer for the runtime type into a new MemoryStream and rewinds
        /// it to position 0 so the reader starts at the beginning of the XML; the stream is not
        /// disposed here.
        /// </summary>
        public static Stream ToStream(this object that)
        {
            var serializer = new XmlSerializer(that.GetType());
            var metadataStream = new MemoryStream();
            serializer.Serialize(metadataStream, that);
            metadataStream.Position = 0;
            return metadataStream;
        }

        /// <summary>
        /// Any non-null stream counts as present; it is disposed right away because its content is
        /// not read.
        /// </summary>
        public static bool HasMetadata<T>(this ServiceFacade serviceFacade, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath) where T : class
        {
            var stream = serviceFacade.TryLoadMetadata(entityType, anchorGuid, metadataNamespace, metadataPath);
            if(stream != null)
            {
                stream.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the XML entry is missing, otherwise true when a blob exists at index
        /// 0 of a byte[] property, checking List&lt;byte[]&gt; properties only if none was found.
        /// includeNullValues is set because XmlSerializer does not fill XmlIgnore properties, so
        /// their values may be null.
        /// </summary>
        public static bool HasBinaryDataFor<T>(this ServiceFacade serviceFacade, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath) where T : class
        {
            var metaDataInstance = serviceFacade.TryLoadMetadata(entityType, anchorGuid, metadataNamespace, metadataPath).FromStreamOrDefault<T>();
            if(metaDataInstance == null)
            {
                return false;
            }            
            var binaryDataFound = false;
            InvokeOnPropertyOfType(metaDataInstance, (byte[] byteArray, PropertyInfo propertyInfo) =>
            {
                var metaDataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, 0);
                binaryDataFound = serviceFacade.HasMetadata(entityType, anchorGuid, metadataNamespace, metaDataPathForBlob);
            }, includeNullValues: true);

            if (binaryDataFound)
            {
                return true;
            }

            // There could be List<byte[]> in the model
            InvokeOnPropertyOfType(metaDataInstance, (List<byte[]> byteArrayList, PropertyInfo propertyInfo) =>
            {
                var metaDataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, 0);
                binaryDataFound = serviceFacade.HasMetadata(entityType, anchorGuid, metadataNamespace, metaDataPathForBlob);
            }, includeNullValues: true);

            return binaryDataFound;
        }

        /// <summary>
        /// Returns null when no XML entry exists; with loadBinaryData false the object comes back
        /// with its XmlIgnore properties as deserialization left them.
        /// </summary>
        public static T TryLoadMetadata<T>(this ServiceFacade serviceFacade, MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath, bool loadBinaryData = true) where T : class
        {
            var metaDataInstance = serviceFacade.TryLoadMetadata(entityType, anchorGuid, metadataNamespace, metadataPath).FromStreamOrDefault<T>();

            if (metaDataInstance == null)
            {
                return null;
            }

            if (loadBinaryData == false)
            {
                return metaDataInstance;
            }

            InvokeOnPropertyOfType(metaDataInstance, (byte[] byteArray, PropertyInfo propertyInfo) =>
            {
                var metaDataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, 0);
                var binaryDataStream = serviceFacade.TryLoadMetadata(entityType, anchorGuid, metadataNamespace, metaDataPathForBlob);
                // A missing blob at index 0 leaves the property unchanged instead of failing.
                if (binaryDataStream == null)
                {
                    return;
                }
                propertyInfo.SetValue(metaDataInstance, binaryDataStream.ToArray());
            }, includeNullValues: true);

            // There could be List<byte[]> in the model
            InvokeOnPropertyOfType(metaDataInstance, (List<byte[]> byteArrayList, PropertyInfo propertyInfo) =>
            {
                var list = new List<byte[]>();
                // Probes indexes 0, 1, 2 and so on until the first missing entry, e.g. with blobs
                // at _0 and _1 the third lookup returns null and the list gets two items; reading
                // stops at the first gap, and with no _0 the property is set to an empty list.
                for (var byteArrayIndexInList = 0; true; byteArrayIndexInList++)
                {
                    var metaDataPathForBlob = GetMetadataPathForBlob(metadataPath, propertyInfo.Name, byteArrayIndexInList);
                    var binaryDataStream = serviceFacade.TryLoadMetadata(entityType, anchorGuid, metadataNamespace, metaDataPathForBlob);
                    if (binaryDataStream == null)
                    {
                        break;
                    }
                    list.Add(binaryDataStream.ToArray());
                }
                propertyInfo.SetValue(metaDataInstance, list);
            }, includeNullValues: true);
            
            return metaDataInstance;
        }

        /// <summary>
        /// Tries to construct an instance of <typeparamref name="T"/> from this <see cref="Stream"/> that is an XML serialized version of T.
        /// </summary>
        public static T FromStreamOrDefault<T>(this Stream that)
        {
            // A null stream means no stored entry and yields default(T), which is null for the
            // class types used by callers here.
            if (that == null)
            {
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));
            var deserializedObject = (T)serializer.Deserialize(that);
            // The stream is disposed after deserializing, so callers must not use it again.
            that.Dispose();
            return deserializedObject;
        }

        /// <summary>
        /// Copies whatever is left in the stream in 16 KiB chunks until Read returns 0, then
        /// disposes the input and returns the collected bytes.
        /// </summary>
        private static byte[] ToArray(this Stream input)
        {
            var buffer = new byte[16 * 1024]; // Fairly arbitrary size
            using (var ms = new MemoryStream())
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
        /// Only public properties of exactly type T that carry XmlIgnore are visited, which keeps
        /// them out of the XML; null values are skipped unless includeNullValues is set.
        /// </summary>
        private static void InvokeOnPropertyOfType<T>(object metadata,  Action<T, PropertyInfo> del, bool includeNullValues = false) where T : class
        {
            var type = metadata.GetType();
            // The match is on the declared property type, so a property declared as IList<byte[]>
            // or object is not visited.
            var propterties = type.GetProperties().Where(it => it.PropertyType == typeof(T)).Where(it => it.GetCustomAttributes<XmlIgnoreAttribute>().Any()).ToList();
            foreach (var byteArrayProperty in propterties)
            {
                var value = byteArrayProperty.GetValue(metadata) as T;
                if (value != null || includeNullValues)
                {
                    del(value, byteArrayProperty);
                }
            }
        }
    }
}
