using Newtonsoft.Json;
using VelnoLin.Tools.Exceptions;
using System.IO;
using System.Reflection;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Utility for reading json resources
    /// </summary>
    public static class JsonResourceReader
    {
        /// <returns>The content of the given file as instance of type T</returns>
        public static T GetContentFromFile<T>(string filePath, JsonSerializerSettings jsonSettings = null)
        {
            var content = File.ReadAllText(filePath);
            return JsonConvert.DeserializeObject<T>(content, jsonSettings);
        }

        /// <returns>The content of the given embedded resource file as instance of type T</returns>
        public static T GetContentFromEmbeddedResource<T>(string filePath, JsonSerializerSettings jsonSettings = null)
        {
            // Resolves resources in the assembly that calls this method. Calling it through
            // another helper method changes which assembly is searched.
            var callingAssembly = Assembly.GetCallingAssembly();
            // The resource name is the assembly name plus the path with backslashes turned into
            // dots. For example, "Data\\a.json" in assembly X becomes "X.Data.a.json". Forward
            // slashes are kept as they are.
            using (Stream stream = callingAssembly.GetManifestResourceStream(callingAssembly.GetName().Name + "." + filePath.Replace('\\', '.')))
            {
                // A missing resource throws FenterixInvalidDataException rather than returning
                // default(T).
                if (stream == null) throw new FenterixInvalidDataException("No embedded resource available at the given file path.");

                using (var reader = new StreamReader(stream))
                {
                    var content = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<T>(content, jsonSettings);
                }
            }
        }
    }
}
