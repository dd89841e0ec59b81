/*
 * Adds directories and single assembly files to be probed at runtime.
 */
namespace VelnoLin.Tools.Extensions.Runtime
{
    public interface IProbingRegistrar
    {
        void AddProbingPath(string path);

        void AddProbingAssembly(string fullFileName);
    }
}
