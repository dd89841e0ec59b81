/*
 * Reads the assembly identity of a file on disk and records whether that worked. The constructor
 * does all the work. On success it sets the assembly name, the file name and the validity flag. If
 * the file is not a valid assembly image, it logs a warning and leaves them at their defaults.
 */
using System;
using System.Reflection;
using VelnoLin.Tools.Extensions.Logging;

namespace VelnoLin.Tools.Extensions.Runtime
{
    internal class ProbedAssembly
    {
        private bool isValidAssembly;
        private string fileName;
        private AssemblyName assemblyName;

        public ProbedAssembly(string fileName)
        {
            try
            {
                var tempAssemblyName = AssemblyName.GetAssemblyName(fileName);

                AssemblyName = new AssemblyName(tempAssemblyName.FullName);
                FileName = fileName;
                IsValidAssembly = true;
            }
            catch (BadImageFormatException e)
            {
                // On this path IsValidAssembly stays false and FileName and AssemblyName stay
                // null, so callers must check the flag first; exceptions of other types are not
                // caught and leave the constructor.
                LoggerService.GetInstance().GetLogger(GetType()).WarnFormat("Probing the assembly '{0}' failed.", fileName, e);
            }
        }

        public bool IsValidAssembly
        {
            get { return isValidAssembly; }
            private set { isValidAssembly = value; }
        }

        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        public AssemblyName AssemblyName
        {
            get { return assemblyName; }
            private set { assemblyName = value; }
        }
    }
}
