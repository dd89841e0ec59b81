/*
 * Holds the parts of an assembly display name as a value that cannot be changed from outside.
 * Parse hands the string to Mono.Cecil's AssemblyNameReference parser and copies each field of the
 * result into a new instance. The setters are private, and Parse is the only code in the class
 * that assigns them.
 */
using System;
using Mono.Cecil;
using Newtonsoft.Json;

namespace VelnoLin.Tools.Extensions.Modularity
{
    public class LoadedAssemblyName
    {
        private string name;
        private string fullName;
        private string culture;
        private Version version;
        private bool hasPublicKey;
        private byte[] publicKey;
        private byte[] publicKeyToken;

        public static LoadedAssemblyName Parse(string assemblyName)
        {
            var tempAssemblyName = AssemblyNameReference.Parse(assemblyName);

            // A fresh instance starts with null strings, null arrays and HasPublicKey false until
            // the copies below fill it.
            var loadedAssemblyName = new LoadedAssemblyName();

            loadedAssemblyName.Name = tempAssemblyName.Name;
            loadedAssemblyName.FullName = tempAssemblyName.FullName;
            loadedAssemblyName.Culture = tempAssemblyName.Culture;
            loadedAssemblyName.Version = tempAssemblyName.Version;
            loadedAssemblyName.HasPublicKey = tempAssemblyName.HasPublicKey;
            loadedAssemblyName.PublicKey = tempAssemblyName.PublicKey;
            loadedAssemblyName.PublicKeyToken = tempAssemblyName.PublicKeyToken;

            return loadedAssemblyName;
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        public string FullName
        {
            get { return fullName; }
            private set { fullName = value; }
        }

        public string Culture
        {
            get { return culture; }
            private set { culture = value; }
        }

        public Version Version
        {
            get { return version; }
            private set { version = value; }
        }

        public bool HasPublicKey
        {
            get { return hasPublicKey; }
            private set { hasPublicKey = value; }
        }

        public byte[] PublicKey
        {
            get { return publicKey; }
            private set { publicKey = value; }
        }

        public byte[] PublicKeyToken
        {
            get { return publicKeyToken; }
            private set { publicKeyToken = value; }
        }

    }

}
