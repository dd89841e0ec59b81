using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Utils
{
    /// <summary>
    /// Helper class for Serialization/Deserialization of Xml
    /// 
    /// Example:
    /// This converts a byteArray into a 
    /// QualityCheckListResult qualityCheckListResult= XmlHelper&lt;QualityCheckListResult&gt;.DeserializeFromBlob(arrayBytes);
    /// </summary>
    /// <typeparam name="T">Type of the object class to (de-)serializewith this helper class
    /// e.g.: MyClass (instead of List&lt;MyClass&gt;</typeparam>
    public class XmlHelper<T>
    {

        /// <summary>
        /// Deserializes an xml file and create from it an object of type T
        /// 
        /// Example:
        /// Order order = XmlHelper&lt;Order&gt;.DeserializeFromFile("C:\order.xml");
        /// </summary>
        /// <param name="filePath">Full qualifying path to the xml file</param>
        /// <exception cref="ArgumentException">Is thrown if file doesn't exist in that path
        /// or file could not be deserialized.</exception>
        /// <returns></returns>
        public static  T DeserializeFromFile(string filePath)
        {
            // Checked up front so a missing file gives ArgumentException instead of a file system
            // exception.
            if (!File.Exists(filePath))
            {
                string message = String.Format("The specified file \"{0}\" does not exist!", filePath);
                throw new ArgumentException(message, "filePath");
            }

            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                return (T)ser.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// Serializes a given object type T into the specified file.
        /// 
        /// Example:
        /// XmlHelper&lt;model.Order&gt;.SerializeToFile(this, "Order.xml");
        /// </summary>
        /// <param name="obj"> Object that is to be converted into a XML file.</param>
        /// <param name="filePath">Path of where to store the new xml file</param>
        public static void SerializeToFile(T obj, string filePath)
        {
            // Creates the parent folder only for paths with a backslash past the first character;
            // forward slashes are not recognized.
            int separatorIndex = filePath.LastIndexOf('\\');
            if (!File.Exists(filePath) && separatorIndex > 0)
                System.IO.Directory.CreateDirectory(filePath.Substring(0, separatorIndex));

            using (var fileStream = File.Create(filePath))
            {
                // Uses the runtime type, so a subclass of T is written with its own fields.
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(fileStream, obj);
            }

        }

        /// <summary>
        /// Converts the SQL-Server XML BLOB into an object with type T 
        /// by using the XmlSerializer and memo-stream. 
        /// </summary>
        /// <param name="blob"></param>
        /// <returns></returns>
        public static T DeserializeFromBlob(byte[] blob)
        {

            // Format errors surface as InvalidOperationException from XmlSerializer, passed on
            // unchanged.
            using (MemoryStream ms = new MemoryStream(blob))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                try
                {
                    return (T)serializer.Deserialize(ms);
                }
                catch (InvalidOperationException)
                {
                 throw;
                }
            }
        }


        /// <summary>
        /// Deserializes as the given type and casts to T; any failure, including a bad cast, is
        /// wrapped in an Exception naming the type.
        /// </summary>
        public static T DeserializeFromBlob(byte[] blob, Type type)
        {
            // exception handling
            if (blob == null)
            {
                throw new ArgumentNullException("blob");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            T result;

            try
            {
                XmlSerializer serializer = new XmlSerializer(type);

                using (MemoryStream ms = new MemoryStream(blob))
                {
                    result = (T)serializer.Deserialize(ms);
                }
            }
            catch (Exception e)
            {
                string message = string.Format("Error in Deserialize<{0}>", type.Name);
                throw new Exception(message, e);
            }

            return result;
        }

        /// <summary>
        /// Converts the an object instance into an XMl Version in form of a byte[] array 
        /// that could be stored directly into a sql-server xml field.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] SerializeToBlob(T obj)
        {
            // GetBuffer returns the backing array; shrinking Capacity to Length first makes it
            // hold only the written bytes.
            if (obj == null)
            {
                throw new ArgumentNullException("obj", "SerializeToBlob");
            }
            // Hints: https://msdn.microsoft.com/de-de/library/system.io.memorystream(v=vs.80).aspx

            byte[] tmp;

            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(ms, obj);

                //important fix : cut all parts that are empty in the buffer
                ms.Capacity = (int)ms.Length;

                tmp= ms.GetBuffer();
            }

            return tmp;
        }

        /// <summary>
        /// Converts the an object instance into an XMl Version in form of a byte[] array 
        /// that could be stored directly into a sql-server xml field.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] GenericSerializeToBlob(T obj)
        {

            byte[] result;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Serializes with typeof(T), unlike SerializeToBlob, so derived types need to
                    // be known to the serializer for T.
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(ms, obj);


                    result = ms.ToArray();
                }
            }
            catch (Exception e)
            {

                string message = string.Format("Error in GenericSerializeToBlob with Type: {0}", typeof(T).Name);
                throw new Exception(message, e);
            }

            return result;
        }

        /// <summary>
        /// Serializes a given object type T into the specified file.
        /// 
        /// Example:
        /// XmlHelper&lt;model.Order&gt;.SerializeToFile(this, "Order.xml");
        /// </summary>
        /// <param name="obj"> Object that is to be converted into a XML file.</param>
        /// <param name="filePath">Path of where to store the new xml file</param>
        public static void GenericSerializeToFile(T obj, string filePath)
        {
            try
            {
                int separatorIndex = filePath.LastIndexOf('\\');
                if (!File.Exists(filePath) && separatorIndex > 0)
                    System.IO.Directory.CreateDirectory(filePath.Substring(0, separatorIndex));

                using (FileStream fileStream = File.Create(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(fileStream, obj);
                }
            }

            catch (Exception e)
            {

                // The message includes obj's ToString and the path to help find the failing write.
                string message = string.Format("Error in GenericSerializeToFile<{0}>, obj: {1} | filePath: {2}", typeof(T).Name, obj, filePath);
                throw new Exception(message, e);
            }
        }


        /// <summary>
        /// Converts the an object instance into an XMl Version in form of a XML string 
        /// that could be stored directly into a sql-server xml field.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeToStringKeepAttributes(T obj)
        {
            // Writing through XmlWriter into a StringBuilder makes the declaration say UTF-16,
            // whatever encoding the text is later stored in.
            if (obj == null)
            {
                throw new ArgumentNullException("obj", "SerializeToStringKeepAttributes");
            }

            var ser = new XmlSerializer(obj.GetType());

            var builder = new System.Text.StringBuilder();

            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                ser.Serialize(writer, obj);
            }

            return builder.ToString();
        }


        /// <summary>
        /// Converts an XmlDocument into an object instance of type T.
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static T DeserializeFromXml(XmlDocument xmlDoc)
        {

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (XmlReader xmlReader = new XmlNodeReader(xmlDoc))
            {
                return (T)serializer.Deserialize(xmlReader);
            }

        }

        /// <summary>
        /// Converts an XNode into an object instance of type T.
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static T DeserializeFromXml(XNode xmlDoc)
        {
            if (xmlDoc == null)
            {
                throw new ArgumentNullException("xmlDoc");
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (XmlReader xmlReader = xmlDoc.CreateReader())
            {
                return (T)serializer.Deserialize(xmlReader);
            }

        }

        /// <summary>
        /// Converts an XML string into an object instance of type T.
        /// </summary>
        /// <returns></returns>
        public static T DeserializeFromXml(string xmlStrDoc)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched while parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlStrDoc);
                return DeserializeFromXml(xmlDoc);
            }
            catch (Exception e)
            {
                throw new Exception("Error, parsing object from Xmlstring", e);
            }

        }


        /// <summary>
        /// Converts the an object instance into an XMl Version in form of a XMLDocument 
        /// that could be stored directly into a sql-server xml field.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static XmlDocument SerializeToXml(T obj)
        {

            // Serializes and then parses the text again, so obj must not be null and the result is
            // a separate document.
            string xmlString = SerializeToStringKeepAttributes(obj);

            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(xmlString);

            return xmlDoc;
        }


    }
}
